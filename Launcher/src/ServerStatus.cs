/*
 * Fetches the server state and the launcher version over HTTP from PathStorage.RemotePath,
 * blocking on each request. Start stores the online flag in the shared static isServerOnline and
 * passes it, with a message for the user, to the OnServerStatusUpdate subscribers.
 */
using System;
using System.Net.Http;

namespace Launcher
{
    static internal class ServerStatus
    {
        static public bool isServerOnline = true;
        static private string[] statusMessage = [];
        static private string formattedMessage = "";

        /// <summary>
        /// Starts with an empty handler, so raising the event never finds null.
        /// </summary>
        static public event Action<bool, string> OnServerStatusUpdate = delegate { };

        public static bool Start()
        {
            isServerOnline = CheckServerStatus();
            OnServerStatusUpdate?.Invoke(isServerOnline, formattedMessage);
            return isServerOnline;
        }
        
        static private bool CheckServerStatus()
        {
            try
            {
                using HttpClient http = new HttpClient();
                // The reply is split on '-': the first part is the state and the second an
                // optional detail.
                statusMessage = http.GetStringAsync(PathStorage.RemotePath + @"/api/launcher/status.php").GetAwaiter().GetResult().Split('-');
            }
            catch (Exception)
            {
                // A failed request still counts as online; only the message differs.
                formattedMessage = "Unable to connect to the Server.";
                return true;
            }

            if (statusMessage[0] == "Offline")
            {
                formattedMessage = "The Server is currently offline.";
                return false;
            }
            else if (statusMessage[0] == "Maintenance")
            {
                if (statusMessage.Length > 1)
                {
                    // For example, "Maintenance-noon" gives "Maintenance until noon"; any parts
                    // after a second '-' are dropped.
                    formattedMessage = statusMessage[0] + " until " + statusMessage[1];
                }
                else
                {
                    formattedMessage = statusMessage[0];
                }
                return false;
            }
            else if (statusMessage[0] == "Online")
            {
                formattedMessage = "Ready to Play!";
                return true;
            }
            formattedMessage = "Unable to connect to the Server.";
            return true;
        }
        internal static int GetLauncherVersion()
        {

            try
            {
                using HttpClient http = new HttpClient();
                // A failed request, or a body that is not an integer, gives 0.
                return int.Parse(http.GetStringAsync(PathStorage.RemotePath + @"/api/launcher/version.php").GetAwaiter().GetResult());
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
