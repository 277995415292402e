/*
 * Shows the splash image for two seconds, then fades it to transparent over two seconds.
 */
using System;
using System.Threading.Tasks;

namespace Launcher
{
    public partial class SplashScreenWindow
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
            // Started without awaiting, so the constructor returns at once; the task completes
            // half a second into the fade.
            _ = FadeOut();
        }

        private async Task FadeOut()
        {
            await Task.Delay(2000);
            System.Windows.Media.Animation.DoubleAnimation fadeAnimation = new System.Windows.Media.Animation.DoubleAnimation(1, 0, TimeSpan.FromSeconds(2));
            image.BeginAnimation(OpacityProperty, fadeAnimation);
            await Task.Delay(500);
        }
    }
}
