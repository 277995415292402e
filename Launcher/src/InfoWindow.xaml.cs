/*
 * Code-behind for a confirmation dialog. The constructor fills the two labels, confirm records the
 * choice before closing while cancel just closes, and the mouse handlers swap colours for hover
 * feedback.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Launcher
{
    public partial class InfoWindow : Window
    {
        /// <summary>
        /// Stays false unless the confirm button closed the window, including when the window is
        /// closed by cancel.
        /// </summary>
        internal bool confirmed = false;

        public InfoWindow(string title, string message)
        {
            InitializeComponent();

            lblError.Content = title;
            lblErrortext.Content = message;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            confirmed = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnConfirm_MouseEnter(object sender, MouseEventArgs e)
        {
            // On hover the button uses a slightly different orange from the resting colour that is
            // restored on leave.
            btnConfirm.Background = new SolidColorBrush(Color.FromRgb(231, 118, 37));
        }

        private void btnConfirm_MouseLeave(object sender, MouseEventArgs e)
        {
            btnConfirm.Background = new SolidColorBrush(Color.FromRgb(241, 109, 38));
        }

        private void btnCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering cancel dims the close shape and tints it red, and leaving restores full
            // opacity and a transparent fill.
            btnCloseHover.Opacity = 0.7;
            btnCloseHover.Fill = new SolidColorBrush(Color.FromRgb(242, 70, 34));
        }

        private void btnCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCloseHover.Opacity = 1.0;
            btnCloseHover.Fill = Brushes.Transparent;
        }
    }
}
