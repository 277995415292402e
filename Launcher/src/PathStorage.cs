namespace Launcher
{
    /// <summary>
    /// Folder names are relative and resolve against the process working directory.
    /// </summary>
    public static class PathStorage
    {
        /// <summary>
        /// The environment variable LAUNCHER_REMOTE_PATH, when set, points the launcher at another server.
        /// </summary>
        public static string RemotePath => System.Environment.GetEnvironmentVariable("LAUNCHER_REMOTE_PATH") ?? "https://www.examplegame.example";
        public static string GameFiles => "GameFiles";
        public static string Temp => "_download";
        public static string ClientExe => "Client_Win32.exe";
        /// <summary>
        /// Verbatim registry key path including the HKEY_CURRENT_USER hive name.
        /// </summary>
        public const string RegistryPath = "HKEY_CURRENT_USER\\Software\\RaldaRel\\fenvoNor\\Settings";
        public static int LauncherVersion => 1;
    }
}
