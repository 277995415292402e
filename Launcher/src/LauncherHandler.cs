/*
 * Drives the launcher's startup sequence. It checks for a newer launcher build and hands off to
 * the updater, does a full install when no local version is recorded, downloads any missing
 * patches, clears the temp folder and then signals that the game is ready. Status text and
 * readiness go out through static events, and a failure at any step ends the sequence early
 * without raising OnGameReady.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Launcher
{
    internal static class LauncherHandler
    {
        public static event Action<bool> OnGameReady = delegate { };
        public static event Action<string> OnStatusUpdate = delegate { };

        /// <summary>
        /// Shared static state, read from the registry in Start and replaced with the installed
        /// version after a fresh install.
        /// </summary>
        public static string localVersion = "";

        public static void Start()
        {
            OnStatusUpdate?.Invoke("Checking for Updates");
            int launcherVersion = Downloader.GetLauncherVersion();
            // A result of 0 means the server could not be asked, so the launcher keeps running
            // with its current build.
            if (launcherVersion != 0 && PathStorage.LauncherVersion < launcherVersion)
            {
                try
                {
                    Process.Start("Updater.exe");
                    Environment.Exit(0);
                }
                catch (Exception)
                {
                    OnStatusUpdate?.Invoke("Unable to download newest version of the Launcher. Please contact our Support Team.");
                    return;
                }
            }

            localVersion = RegistryIO.GetLocalVersion();

            // The version string 0.0.0 is taken to mean that nothing is installed yet.
            if (localVersion == "0.0.0")
            {
                try
                {
                    PerformFreshInstall();
                }
                catch (Exception)
                {
                    return;
                }
            }

            // Check for updates and download missing versions if needed
            List<Version> missingVersions = CheckForUpdates(localVersion);
            // After a fresh install localVersion holds the installed version, so only patches
            // newer than it are requested.
            if (missingVersions.Count > 0)
            {
                try
                {
                    Downloader.DownloadVersions(missingVersions, false);
                }
                catch (Exception)
                {
                    return;
                }
            }

            // Cleanups
            string tempDir = Path.Combine(Directory.GetCurrentDirectory(), PathStorage.Temp);
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }

            OnGameReady?.Invoke(true);
        }

        public static void PerformFreshInstall()
        {
            OnStatusUpdate?.Invoke("Downloading fenvoNor");
            Version? version = Downloader.GetLatestFullVersion();
            if(version == null)
            {
                OnStatusUpdate?.Invoke("Unable to read the latest version. Please contact the support.");
                throw new InvalidOperationException("Unable to read the latest full version.");
            }

            // Passing isFreshInstall as true suppresses the patch counter, so the download status
            // set above stays shown.
            Downloader.DownloadVersions(new List<Version> { version }, isFreshInstall: true);
            localVersion = version.version;
        }

        public static List<Version> CheckForUpdates(string localVersion)
        {
            return Downloader.GetMissingVersions(localVersion);
        }
    }
}
