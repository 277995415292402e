using System;
using System.IO;
using Microsoft.Win32;
using Stubs;
using Xunit;

// The tests share the working directory, the registry and static events.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    /// <summary>
    /// Runs each test in a fresh temporary working directory, against which every path of the
    /// launcher resolves, with an empty registry.
    /// </summary>
    public abstract class LauncherTest : IDisposable
    {
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        protected readonly string WorkDirectory = Directory.CreateTempSubdirectory("launcher-test").FullName;
        private GameWebApi? server;

        protected LauncherTest()
        {
            Directory.SetCurrentDirectory(WorkDirectory);
            Registry.Keys.Clear();
        }

        /// <summary>
        /// Starts the stand-in web API and points the launcher at it.
        /// </summary>
        internal GameWebApi Serve(int launcherVersion, string status, params GameWebApi.Release[] releases)
        {
            server = new GameWebApi(launcherVersion, status, releases);
            Environment.SetEnvironmentVariable("LAUNCHER_REMOTE_PATH", server.Url);
            return server;
        }

        public virtual void Dispose()
        {
            server?.Dispose();
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(WorkDirectory, true);
        }
    }
}
