/*
 * Replaces the running launcher: once the window is shown, a background task waits half a second,
 * kills every process named fenvoNor, downloads the launcher from url into filePath in the working
 * directory, starts it through the shell and closes the window. The kill comes before the write
 * because Windows keeps a running executable's file locked.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Updater;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    private readonly string url = "https://launcher.example/downloads/fenvoNor.exe";
    private readonly string filePath = Path.Combine(Directory.GetCurrentDirectory(), "fenvoNor.exe");

    public MainWindow()
    {
        InitializeComponent();
        Show();

        // Off the UI thread, so the shown window renders while the launcher is replaced.
        Task.Run(() =>
        {
            TerminateProcess();

            DownloadAndRunLauncher();
        });
    }
    
    private static void TerminateProcess()
    {
        // Wait for launcher to close
        Thread.Sleep(500);
        
        var processes = Process.GetProcessesByName("fenvoNor");
        foreach (var process in processes)
        {
            try
            {
                process.Kill();
                // Waiting for exit lets the file be released before the download overwrites it.
                process.WaitForExit();
            }
            catch {}
        }
    }

    private void DownloadAndRunLauncher()
    {
        try
        {
            using var httpClient = new HttpClient();
            var fileBytes = httpClient.GetByteArrayAsync(url).GetAwaiter().GetResult();
            File.WriteAllBytes(filePath, fileBytes);

            Process.Start(new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            });
        }
        catch (HttpRequestException ex)
        {
            MessageBox.Show("Unable to download newest version of the Launcher. Please contact our Support Team.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            MessageBox.Show(ex.Message);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Unable to to start fenvoNor. Please contact our Support Team.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            MessageBox.Show(ex.Message);
        }
        finally
        {
            // Close must run on the UI thread, and here in finally it closes the window whether
            // the launch succeeded or failed.
            Dispatcher.Invoke(Close);
        }
    }
}
