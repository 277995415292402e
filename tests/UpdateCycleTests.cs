using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Stubs;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// LauncherHandler.Start() as the main window runs it, with the status messages that the
    /// window shows.
    /// </summary>
    public class UpdateCycleTests : LauncherTest
    {
        /// <summary>
        /// Shared by every test: 1.0.0 adds data/a.txt, 1.0.1 adds data/b.txt and 1.0.2 adds c.txt.
        /// </summary>
        private static readonly GameWebApi.Release[] Releases =
        [
            new("1.0.0", Zip(("client.txt", "1.0.0"), ("data/a.txt", "a")), IsFull: true),
            new("1.0.1", Zip(("client.txt", "1.0.1"), ("data/b.txt", "b"))),
            new("1.0.2", Zip(("client.txt", "1.0.2"), ("c.txt", "c")))
        ];

        private readonly List<string> messages = [];
        private int gameReadyCount;

        public UpdateCycleTests()
        {
            LauncherHandler.OnStatusUpdate += messages.Add;
            Downloader.OnDownloadChange += messages.Add;
            Downloader.OnDownloadError += messages.Add;
            Extractor.OnExtract += messages.Add;
            LauncherHandler.OnGameReady += GameReady;
        }

        public override void Dispose()
        {
            LauncherHandler.OnStatusUpdate -= messages.Add;
            Downloader.OnDownloadChange -= messages.Add;
            Downloader.OnDownloadError -= messages.Add;
            Extractor.OnExtract -= messages.Add;
            LauncherHandler.OnGameReady -= GameReady;
            base.Dispose();
        }

        /// <summary>
        /// Counts each raise, whatever the flag's value.
        /// </summary>
        private void GameReady(bool isGameReady)
        {
            gameReadyCount++;
        }

        private static byte[] Zip(params (string name, string content)[] files)
        {
            using MemoryStream stream = new();
            // The archive must be disposed before ToArray, because ZipArchive writes its central
            // directory on dispose; reading the stream earlier gives an incomplete zip.
            using (ZipArchive archive = new(stream, ZipArchiveMode.Create))
            {
                foreach ((string name, string content) in files)
                {
                    using StreamWriter writer = new(archive.CreateEntry(name).Open());
                    writer.Write(content);
                }
            }
            return stream.ToArray();
        }

        private static string[] GameFiles()
        {
            // Relative paths with forward slashes, sorted, so the comparisons hold on any OS and
            // in any file enumeration order.
            return Directory.GetFiles(PathStorage.GameFiles, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(PathStorage.GameFiles, f).Replace('\\', '/')).Order().ToArray();
        }

        [Fact]
        public void FreshInstallDownloadsFullVersionThenPatches()
        {
            Serve(1, "Online", Releases);

            LauncherHandler.Start();

            // The files of all three zips are present, and client.txt holds the last one's text,
            // so the zips were extracted oldest first, each over the previous.
            Assert.Equal(["c.txt", "client.txt", "data/a.txt", "data/b.txt"], GameFiles());
            Assert.Equal("1.0.2", File.ReadAllText(Path.Combine(PathStorage.GameFiles, "client.txt")));
            Assert.Equal("1.0.2", RegistryIO.GetLocalVersion());
            Assert.False(Directory.Exists(PathStorage.Temp));
            Assert.Equal(1, gameReadyCount);
        }

        [Fact]
        public void FreshInstallWithoutLatestVersionIsNotReady()
        {
            // With no releases the stub finds no full version and answers 404, so the launcher
            // cannot start a fresh install and the local version keeps its default of 0.0.0.
            Serve(1, "Online");

            LauncherHandler.Start();

            Assert.Equal("Unable to read the latest version. Please contact the support.", messages.Last());
            Assert.Equal("0.0.0", RegistryIO.GetLocalVersion());
            Assert.Equal(0, gameReadyCount);
        }

        [Fact]
        public void UpdateDownloadsOnlyMissingPatches()
        {
            // From 1.0.1 the stub lists only versions above it, so only 1.0.2 is fetched; the game
            // folder then holds just that zip's two files.
            RegistryIO.SetLocalVersion("1.0.1");
            Serve(1, "Online", Releases);

            LauncherHandler.Start();

            Assert.Contains("Downloading Patch (1/1)", messages);
            Assert.Equal(["c.txt", "client.txt"], GameFiles());
            Assert.Equal("1.0.2", RegistryIO.GetLocalVersion());
            Assert.Equal(1, gameReadyCount);
        }

        [Fact]
        public void NewerLauncherWithoutUpdaterStopsTheCycle()
        {
            // The server announces launcher version 2, and the cycle must stop with the
            // launcher-download error before creating the game or temp folder.
            Serve(2, "Online", Releases);

            LauncherHandler.Start();

            Assert.Equal("Unable to download newest version of the Launcher. Please contact our Support Team.", messages.Last());
            Assert.False(Directory.Exists(PathStorage.GameFiles));
            Assert.False(Directory.Exists(PathStorage.Temp));
            Assert.Equal("0.0.0", RegistryIO.GetLocalVersion());
            Assert.Equal(0, gameReadyCount);
        }

        [Fact]
        public void FilePathOutsideDownloadFolderIsRefused()
        {
            RegistryIO.SetLocalVersion("1.0.0");
            // The record copy changes only FilePath: patch 1.0.1 now names a path one level above
            // the download folder, and the download must fail without writing outside.zip in the
            // working directory or updating the local version.
            Serve(1, "Online", Releases[0], Releases[1] with { FilePath = "../outside.zip" });

            LauncherHandler.Start();

            Assert.Contains("Error: Failed to download version: 1.0.1", messages);
            Assert.False(File.Exists(Path.Combine(WorkDirectory, "outside.zip")));
            Assert.False(Directory.Exists(PathStorage.GameFiles));
            Assert.Equal("1.0.0", RegistryIO.GetLocalVersion());
            Assert.Equal(0, gameReadyCount);
        }
    }
}
