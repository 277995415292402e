/*
 * Runs a WPF application that shows a splash window at startup and, after a 3.5-second wait on a
 * pool thread, replaces it with the main launcher window.
 */
using System;
using System.Windows;
using System.Threading.Tasks;

namespace Launcher
{
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            SplashScreenWindow splashScreen = new SplashScreenWindow();
            splashScreen.Show();

            MainWindow launcherWindow = new MainWindow();

            _ = Task.Run(() =>
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3.5));

                // Window objects belong to the UI thread, so showing and closing them from the
                // pool thread has to go through the dispatcher.
                Dispatcher.Invoke(() =>
                {
                    MainWindow = launcherWindow;
                    MainWindow.Show();
                    splashScreen.Close();
                });
            });
        }
    }
}
