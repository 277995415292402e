/*
 * Talks to the remote launcher API over HTTP to learn the newest full version, the launcher build
 * number and the versions missing locally, and downloads those versions as archives.
 * DownloadVersions sorts the versions by id, streams each archive into the temp folder while
 * raising progress events, hands it to Extractor for unpacking into the game folder, and records
 * that version in the registry before moving to the next one. Every network call blocks on Result.
 * The query methods turn any failure into null, 0 or an empty list, while DownloadVersions raises
 * an error event and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace Launcher
{
    public class Downloader
    {
        /// <summary>
        /// Snapshot passed to OnDownload for the current file only: bytes written so far, the size
        /// declared for the version, and average bytes per second since that file's stopwatch
        /// started.
        /// </summary>
        public readonly struct DownloadProgress(long totalSizeDownloaded, long totalSizeRemote, double downloadSpeed)
        {
            public long TotalSizeDownloaded { get; } = totalSizeDownloaded;
            public long TotalSizeRemote { get; } = totalSizeRemote;
            public double DownloadSpeed { get; } = downloadSpeed;
        }

        /// <summary>
        /// Static events shared by every caller; handlers run on whichever thread performs the
        /// download.
        /// </summary>
        public static event Action<DownloadProgress>? OnDownload;
        public static event Action<string>? OnDownloadChange;
        public static event Action<string>? OnDownloadError;

        /// <summary>
        /// Returns null on any failure, including a non-success status, unparseable JSON or a JSON
        /// null body, because the exception thrown here is caught below.
        /// </summary>
        public static Version? GetLatestFullVersion()
        {
            using HttpClient client = new();
            try
            {
                HttpResponseMessage response = client.GetAsync(PathStorage.RemotePath + "/api/launcher/versions.php").Result;
                response.EnsureSuccessStatusCode();
                Version? version = JsonConvert.DeserializeObject<Version>(response.Content.ReadAsStringAsync().Result);

                if (version == null)
                {
                    throw new InvalidOperationException("Failed to deserialize the latest full version.");
                }
                return version;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the request fails or the body is not a plain integer, and the startup
        /// code treats 0 as unknown and skips the launcher update.
        /// </summary>
        public static int GetLauncherVersion()
        {
            using HttpClient client = new();
            try
            {
                HttpResponseMessage response = client.GetAsync(PathStorage.RemotePath + "/api/launcher/launcher.php").Result;
                response.EnsureSuccessStatusCode();
                return int.Parse(response.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// A null deserialization result or any failure yields an empty list, so an empty result
        /// means either nothing is missing or the request failed.
        /// </summary>
        public static List<Version> GetMissingVersions(string localVersion)
        {
            using HttpClient client = new();
            try
            {
                HttpResponseMessage response = client.GetAsync(PathStorage.RemotePath + "/api/launcher/versions.php?version=" + localVersion).Result;
                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<List<Version>>(response.Content.ReadAsStringAsync().Result) ?? new List<Version>();
            }
            catch (Exception)
            {
                return new List<Version>();
            }
        }

        /// <summary>
        /// Versions are applied in ascending id order, so ids 7, 5, 6 are processed as 5, 6, 7. The
        /// registry version advances after each one, so a failure partway through leaves the last
        /// completed version recorded.
        /// </summary>
        public static void DownloadVersions(List<Version> versions, bool isFreshInstall)
        {
            var sortedVersions = versions.OrderBy(v => v.id).ToList();
            int totalFiles = sortedVersions.Count;

            using HttpClient client = new();

            for (int i = 0; i < totalFiles; i++)
            {
                var version = sortedVersions[i];
                int currentFileIndex = i + 1;

                var fileUrl = PathStorage.RemotePath + "/api/launcher/downloadversion.php?version=" + version.version;

                // The archive is saved under the temp folder using a path supplied by the server,
                // which is why it is checked against that folder before any bytes are written.
                var destination = Path.Combine(Directory.GetCurrentDirectory(), PathStorage.Temp);
                var filePath = Path.Combine(destination, version.path);

                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }

                // Fresh installs skip the patch counter, so the caller's own status text stays
                // visible.
                if (!isFreshInstall)
                {
                    OnDownloadChange?.Invoke($"Downloading Patch ({currentFileIndex}/{totalFiles})");
                }

                // A new stopwatch for each version makes the reported speed an average for that
                // file alone.
                var speedTimer = new Stopwatch();
                speedTimer.Start();

                try
                {
                    if (!IsInsideFolder(destination, filePath))
                    {
                        throw new InvalidOperationException("Invalid file path for version " + version.version);
                    }

                    DownloadFile(client, fileUrl, filePath, version.size, currentFileIndex, totalFiles, speedTimer);

                    // Extract the downloaded zip file
                    string extractPath = Path.Combine(Directory.GetCurrentDirectory(), PathStorage.GameFiles);
                    Extractor.ExtractZipFile(filePath, extractPath, currentFileIndex, totalFiles);

                    // Update the local version after successful installation
                    RegistryIO.SetLocalVersion(version.version);
                }
                catch (Exception ex)
                {
                    // The error event fires first, then the original exception is wrapped so the
                    // version number appears in the message.
                    OnDownloadError?.Invoke("Error: Failed to download version: " + version.version);
                    throw new Exception("Failed to download or extract version " + version.version, ex);
                }
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and compares the prefix, ignoring case, with a
        /// trailing separator added to the base. With base C:\Temp, C:\Temp\a.zip passes while
        /// C:\TempOther\a.zip is rejected.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string path)
        {
            string baseFull = Path.GetFullPath(basePath);
            if (!Path.EndsInDirectorySeparator(baseFull))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        public static void DownloadFile(HttpClient client, string fileUrl, string destination, long totalSize, int currentFileIndex, int totalFiles, Stopwatch speedTimer)
        {
            try
            {
                using HttpResponseMessage response = client.GetAsync(fileUrl, HttpCompletionOption.ResponseHeadersRead).Result;
                response.EnsureSuccessStatusCode();

                using Stream stream = response.Content.ReadAsStreamAsync().Result;
                using FileStream fileStream = new(destination, FileMode.Create, FileAccess.Write, FileShare.None);

                byte[] buffer = new byte[8192];
                int bytesRead;
                long totalBytesRead = 0;

                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fileStream.Write(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;

                    var elapsedTime = speedTimer.Elapsed.TotalSeconds;
                    // Speed is the average since the stopwatch started: 4,000,000 bytes after 2
                    // seconds gives 2,000,000 bytes per second. The zero check avoids dividing by
                    // zero.
                    var downloadSpeed = elapsedTime > 0 ? totalBytesRead / elapsedTime : 0;

                    // One progress event is raised per chunk of up to 8192 bytes.
                    OnDownload?.Invoke(new DownloadProgress(totalBytesRead, totalSize, downloadSpeed));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
