// Stand-in for the game's web API (PathStorage.RemotePath): a small HTTP server on 127.0.0.1 at a
// free port. It answers what Downloader and ServerStatus ask, computed from the launcher version,
// status text and versions with their zips that its caller gives it.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Stubs
{
    internal sealed class GameWebApi : IDisposable
    {
        /// <summary>
        /// One downloadable version; FilePath defaults to "VERSION.zip".
        /// </summary>
        internal sealed record Release(string Version, byte[] Zip, bool IsFull = false, string? FilePath = null);

        private readonly HttpListener listener = new();
        private readonly int launcherVersion;
        private readonly string status;
        private readonly Release[] releases;

        /// <summary>
        /// The address without a trailing slash, as RemotePath is written.
        /// </summary>
        internal string Url { get; }

        internal GameWebApi(int launcherVersion, string status, params Release[] releases)
        {
            this.launcherVersion = launcherVersion;
            this.status = status;
            this.releases = releases;

            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            listener.Prefixes.Add(Url + "/");
            listener.Start();
            _ = Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    byte[]? body = Answer(context.Request.Url!.AbsolutePath, context.Request.QueryString["version"]);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    context.Response.OutputStream.Write(body ?? []);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private byte[]? Answer(string path, string? version)
        {
            switch (path)
            {
                case "/api/launcher/launcher.php":
                    return Encoding.UTF8.GetBytes(launcherVersion.ToString());
                case "/api/launcher/status.php":
                    return Encoding.UTF8.GetBytes(status);
                case "/api/launcher/versions.php" when version == null:
                    Release? newestFull = releases.Where(r => r.IsFull).MaxBy(r => System.Version.Parse(r.Version));
                    return newestFull == null ? null : Json(Describe(newestFull));
                case "/api/launcher/versions.php":
                    return Json(releases.Where(r => System.Version.Parse(r.Version) > System.Version.Parse(version)).Select(Describe).ToList());
                case "/api/launcher/downloadversion.php":
                    return releases.FirstOrDefault(r => r.Version == version)?.Zip;
                default:
                    return null;
            }
        }

        private object Describe(Release release)
        {
            return new
            {
                id = (Array.IndexOf(releases, release) + 1).ToString(),
                version = release.Version,
                file_size = release.Zip.Length,
                file_path = release.FilePath ?? release.Version + ".zip"
            };
        }

        private static byte[] Json(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
