/*
 * Runs the launcher's main window: the constructor checks first start-up through RegistryIO, hooks
 * handlers onto static events of ServerStatus, LauncherHandler, Downloader and Extractor, then
 * runs LauncherHandler.Start on a thread-pool task. The handlers wrap their control updates in
 * Dispatcher.Invoke, because they can be raised from that task rather than the UI thread. When the
 * game is reported ready, the window queries ServerStatus.Start, keeps its result in
 * isServerOnline and enables Repair. A server-online event enables Launch. Launching starts the
 * client executable and closes the window. Repairing deletes the game and download folders, resets
 * the local version and runs LauncherHandler again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Launcher
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Written only in GameReady from ServerStatus.Start's return, and read by BtnRepair_Click
        /// to allow a repair; the parameter of GotServerStatus has the same name and shadows it, so
        /// that method never writes this field.
        /// </summary>
        internal bool isServerOnline;

        public MainWindow()
        {
            // InitializeComponent creates the named controls, so it has to run before the
            // subscriptions below, whose handlers write to those controls.
            InitializeComponent();

            // Check the first status of the client or server.
            RegistryIO.CheckForFirstStartUp();

            // Event Handlers
            EventSubscriptions();

            // Launcher Handler Thread
            Task.Run(() =>
            {
                // Running Start on the thread pool keeps the window responsive; its events arrive
                // on that thread, which is why every handler goes through the Dispatcher.
                LauncherHandler.Start();
            });
        }

        //! Event handling
        private void EventSubscriptions()
        {
            // Subscribe to the event
            ServerStatus.OnServerStatusUpdate += GotServerStatus;
            LauncherHandler.OnStatusUpdate += UpdateStatus;
            Downloader.OnDownload += DownloadProgress;
            LauncherHandler.OnGameReady += GameReady;
            // Extractor messages, download changes, download errors and launcher status all write
            // the same label, so whichever message arrives last is the one shown.
            Extractor.OnExtract += UpdateStatus;
            Downloader.OnDownloadChange += UpdateStatus;
            Downloader.OnDownloadError += UpdateStatus;
        }

        //! Methods for handling incoming event messages.
        public void GotServerStatus(bool isServerOnline, string? message)
        {
            if (isServerOnline)
            {
                // Dispatcher.Invoke is synchronous, so the raising thread waits until the UI
                // thread has applied the update.
                Dispatcher?.Invoke(() =>
                {
                    progressBar.Value = 100;
                    // In this branch the parameter is always true, so this enables Launch; nothing
                    // in this method disables it again when the server later reports offline.
                    btnLaunch.IsEnabled = isServerOnline;
                    statusValue.Content = message;
                });
            }
            else
            {
                Dispatcher?.Invoke(() =>
                {
                    statusValue.Content = message;
                });
            }
        }

        public void UpdateStatus(string message)
        {
            Dispatcher?.Invoke(() =>
            {
                statusValue.Content = message;
            });
        }

        public void DownloadProgress(Downloader.DownloadProgress downloadProgress)
        {
            Dispatcher?.Invoke(() =>
            {
                // Casting to double avoids whole-number division; for example 50 of 200 units
                // downloaded gives 0.25 * 100 = 25 on the bar.
                progressBar.Value = (downloadProgress.TotalSizeDownloaded / (double)downloadProgress.TotalSizeRemote) * 100;
                // Remaining size over speed gives seconds; for example 150 units left at 2 per
                // second gives 75, so minutes is 1 and seconds is 15.
                double secondsLeft = (downloadProgress.TotalSizeRemote - downloadProgress.TotalSizeDownloaded) / downloadProgress.DownloadSpeed;
                double minutes = Math.Floor(secondsLeft / 60);
                double seconds = Math.Floor(secondsLeft % 60);
                // Once the downloaded size reaches the remote size, the speed and time labels are
                // cleared and the status switches to extraction.
                if (downloadProgress.TotalSizeDownloaded >= downloadProgress.TotalSizeRemote)
                {
                    speedValue.Content = "";
                    timeValue.Content = "";
                    statusValue.Content = "New Update! Extracting...";
                }
                else
                {
                    // Multiplying by 2^-20 turns bytes into mebibytes, for example 3145728 * 2^-20
                    // = 3.0, and N1 prints one decimal.
                    speedValue.Content = string.Format("{0,0:N1} MB/s ({1,0:N1} MB / {2,0:N1} MB)", downloadProgress.DownloadSpeed * Math.Pow(2, -20), downloadProgress.TotalSizeDownloaded * Math.Pow(2, -20), downloadProgress.TotalSizeRemote * Math.Pow(2, -20));
                    // The 00 format pads each part, so 1 minute 5 seconds shows as 01:05.
                    timeValue.Content = $"Time Remaining: {minutes:00}:{seconds:00}";
                }
            });
        }

        //! Triggers when the game is on ready state
        public void GameReady(bool isGameReady)
        {
            // A false value is ignored and leaves the window unchanged.
            if (isGameReady)
            {
                // ServerStatus.Start is called on whichever thread raised OnGameReady, outside the
                // Dispatcher, and its result gates BtnRepair_Click.
                isServerOnline = ServerStatus.Start();
                Dispatcher?.Invoke(() =>
                {
                    btnRepair.IsEnabled = true;
                    btnRepair.Opacity = 1;
                });
            }
        }

        // Method to handle left mouse button down in the header
        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, which this MouseLeftButtonDown
            // handler guarantees.
            base.OnMouseLeftButtonDown(e);
            // Initiate window dragging
            this.DragMove();
        }

        // Method to handle close button click
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Close the window
            this.Close();
        }

        // Method to handle minimize button click
        private void Btn_Minimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimize the window
            this.WindowState = WindowState.Minimized;
        }

        // MouseEnter and MouseLeave events for buttons
        private void BtnWebsite_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each hover handler shows a caption, dims its button and fills the rectangle behind
            // it black; Btn_MouseLeave undoes all of these together.
            lblWebsite.Content = "Website";
            btnWebsite.Opacity = 0.2;
            rtWebsite.Fill = Brushes.Black;
        }

        private void BtnYoutube_MouseEnter(object sender, MouseEventArgs e)
        {
            lblYoutube.Content = "YouTube";
            btnYoutube.Opacity = 0.2;
            rtYoutube.Fill = Brushes.Black;
        }

        private void BtnFacebook_MouseEnter(object sender, MouseEventArgs e)
        {
            lblFacebook.Content = "Facebook";
            btnFacebook.Opacity = 0.2;
            rtFacebook.Fill = Brushes.Black;
        }

        private void BtnInstagram_MouseEnter(object sender, MouseEventArgs e)
        {
            lblinstagram.Content = "Instagram";
            btninstagram.Opacity = 0.2;
            rtinstagram.Fill = Brushes.Black;
        }

        private void BtnTikTok_MouseEnter(object sender, MouseEventArgs e)
        {
            lblTikTok.Content = "TikTok";
            btnTikTok.Opacity = 0.2;
            rtTikTok.Fill = Brushes.Black;
        }

        private void BtnDiscord_MouseEnter(object sender, MouseEventArgs e)
        {
            lblDiscord.Content = "Discord";
            btnDiscord.Opacity = 0.2;
            rtDiscord.Fill = Brushes.Black;
        }

        private void BtnSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            lblSettings.Content = "Settings";
            btnSettings.Opacity = 0.2;
            rtSettings.Fill = Brushes.Black;
        }

        /// <summary>
        /// btnRepair_MouseLeave restores this button's opacity and caption but not rtRepair's fill;
        /// only Btn_MouseLeave clears that.
        /// </summary>
        private void btnRepair_MouseEnter(object sender, MouseEventArgs e)
        {
            lblRepair.Content = "Repair";
            btnRepair.Opacity = 0.2;
            rtRepair.Fill = Brushes.Black;
        }

        private void Btn_Minimize_MouseEnter(object sender, MouseEventArgs e)
        {
            btnMinimize.Opacity = 0.2;
        }
        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // The close button highlights through a separate rectangle, which Btn_MouseLeave sets
            // back to transparent.
            btnCloseHover.Opacity = 0.7;
            btnCloseHover.Fill = new SolidColorBrush(Color.FromRgb(242, 70, 34));
        }
        private void btnRepair_MouseLeave(object sender, MouseEventArgs e)
        {
            btnRepair.Opacity = 1;
            lblRepair.Content = "";
        }

        //MouseLeave
        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            // Every hover button is reset at once, whichever one the pointer left, so a single
            // handler can serve them all; the repair and launch buttons are not touched here.
            btnWebsite.Opacity = 1;
            btnYoutube.Opacity = 1;
            btnDiscord.Opacity = 1;
            btnSettings.Opacity = 1;
            btnMinimize.Opacity = 1;
            btnClose.Opacity = 1;
            btnFacebook.Opacity = 1;
            btninstagram.Opacity = 1;
            btnTikTok.Opacity = 1;

            lblWebsite.Content = "";
            lblYoutube.Content = "";
            lblDiscord.Content = "";
            lblSettings.Content = "";
            lblFacebook.Content = "";
            lblinstagram.Content = "";
            lblTikTok.Content = "";

            btnCloseHover.Fill = Brushes.Transparent;
            rtWebsite.Fill = Brushes.Transparent;
            rtYoutube.Fill = Brushes.Transparent;
            rtDiscord.Fill = Brushes.Transparent;
            rtSettings.Fill = Brushes.Transparent;
            rtRepair.Fill = Brushes.Transparent;
            rtFacebook.Fill = Brushes.Transparent;
            rtinstagram.Fill = Brushes.Transparent;
            rtTikTok.Fill = Brushes.Transparent;
        }

        private void btnLaunch_MouseEnter(object sender, MouseEventArgs e)
        {
            btnLaunch.Opacity = 0.8;
        }

        private void btnLaunch_MouseLeave(object sender, MouseEventArgs e)
        {
            btnLaunch.Opacity = 1;
        }

        //! Methods to handle button clicks

        private void BtnLaunch_Click(object sender, RoutedEventArgs e)
        {
            LaunchGame();
        }

        private void LaunchGame()
        {
            try
            {
                // The game folder is resolved against the current working directory, not the
                // launcher's own location.
                string gameDirectory = Path.Combine(Directory.GetCurrentDirectory(), PathStorage.GameFiles);
                string clientFilePath = Path.Combine(gameDirectory, PathStorage.ClientExe);

                if (!File.Exists(clientFilePath))
                {
                    Dispatcher?.Invoke(() => statusValue.Content = $"Error: {PathStorage.ClientExe} not found");
                    return;
                }

                // A second client is refused by checking for a process with the executable's name.
                if (IsProcessRunning())
                {
                    Dispatcher?.Invoke(() => statusValue.Content = $"Error: Client already running. Please close {PathStorage.ClientExe}");
                    return;
                }

                // The working directory is the game folder so the client's relative paths resolve
                // there, and it receives a fixed argument string.
                Process.Start(new ProcessStartInfo
                {
                    FileName = clientFilePath,
                    WorkingDirectory = gameDirectory,
                    Arguments = "game.examplegame.example 4816"
                });

                // The launcher closes only after Process.Start returns without throwing.
                Close();
            }
            catch (Exception)
            {
                // Any exception from the checks or the start ends here with a general message and
                // no detail.
                Dispatcher?.Invoke(() => statusValue.Content = $"Error: Unable to start the Game.");
            }
        }

        private bool IsProcessRunning()
        {
            // GetProcessesByName takes a name without extension, so Client_Win32.exe is searched
            // as Client_Win32.
            Process[] processes = Process.GetProcessesByName(PathStorage.ClientExe.Replace(".exe", ""));
            return processes.Length > 0;
        }

        private void BtnWebsite_Click(object sender, RoutedEventArgs e)
        {
            // Uses RemotePath, so setting LAUNCHER_REMOTE_PATH also changes the page this button
            // opens.
            OpenUrl(PathStorage.RemotePath);
        }

        private void BtnYoutube_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://www.youtube.com/channel/examplegame");
        }

        private void BtnFacebook_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://www.facebook.com/examplegame");
        }

        private void BtnInstagram_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://www.instagram.com/examplegame/");
        }

        private void BtnTikTok_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://www.tiktok.com/@examplegame");
        }

        private void BtnDiscord_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://discord.com/invite/examplegame");
        }

        private void Btn_Settings_Click(object sender, RoutedEventArgs e)
        {
            // Setting Owner keeps the dialog tied to this window, and ShowDialog blocks until it
            // closes.
            SettingsWindow settingsWindow = new SettingsWindow
            {
                Owner = this
            };
            settingsWindow.ShowDialog();
        }

        private void BtnRepair_Click(object sender, RoutedEventArgs e)
        {
            InfoWindow confirmationBox = new InfoWindow("Repair", "A repair will erase your data start a fresh download")
            {
                Owner = this
            };
            // ShowDialog returns only after the box closes, so confirmed holds the user's final
            // choice.
            confirmationBox.ShowDialog();
            // Both checks are needed; when the server is not online, a confirmed repair does
            // nothing.
            if (confirmationBox.confirmed && isServerOnline)
            {
                Dispatcher?.Invoke(() =>
                {
                    btnLaunch.IsEnabled = false;
                    btnLaunch.Opacity = 0.3;
                    progressBar.Value = 0;
                    speedValue.Content = "";
                    timeValue.Content = "";
                    btnRepair.IsEnabled = false;
                    btnRepair.Opacity = 0.5;
                });
                try
                {
                    // These relative folders resolve against the current directory, as in
                    // LaunchGame, and are deleted recursively.
                    if (Directory.Exists(PathStorage.GameFiles))
                    {
                        Directory.Delete(PathStorage.GameFiles, true);
                    }
                    if (Directory.Exists(PathStorage.Temp))
                    {
                        Directory.Delete(PathStorage.Temp, true);
                    }
                }
                catch (Exception)
                {
                    // On failure the launch and repair buttons stay disabled, since the method
                    // returns before anything re-enables them.
                    System.Windows.MessageBox.Show("Unable to repair the game");
                    return;
                }
                // The local version is written as 0.0.0 before LauncherHandler runs again, so the
                // rerun starts from that recorded version.
                RegistryIO.SetLocalVersion("0.0.0");
                Task.Run(() =>
                {
                    LauncherHandler.Start();
                });
            }
        }

        private void OpenUrl(string url)
        {
            // UseShellExecute must be true to open a URL with the system's default handler,
            // because modern .NET defaults it to false.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true, Verb = "open" });
        }

    }
}
