/*
 * Checks for each status string that ServerStatus.Start() returns the expected flag and raises
 * OnServerStatusUpdate with the expected message, and the null row disposes the server first so
 * the launcher meets a closed address.
 */
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// ServerStatus.Start() as GameReady calls it: the result and the message that the window shows.
    /// </summary>
    public class ServerStatusTests : LauncherTest
    {
        [Theory]
        [InlineData("Online", true, "Ready to Play!")]
        [InlineData("Maintenance-18:00", false, "Maintenance until 18:00")]
        [InlineData("Offline", false, "The Server is currently offline.")]
        [InlineData(null, true, "Unable to connect to the Server.")]
        public void StatusIsReportedToListeners(string? status, bool expectedOnline, string expectedMessage)
        {
            var server = Serve(1, status ?? "");
            if (status == null)
            {
                // Nothing listens at the address any more.
                server.Dispose();
            }
            (bool, string)? reported = null;
            void Listener(bool isOnline, string message) => reported = (isOnline, message);
            ServerStatus.OnServerStatusUpdate += Listener;

            bool online = ServerStatus.Start();

            // Unsubscribed before the asserts, so a failed assert cannot leave this listener on
            // the static event for later tests.
            ServerStatus.OnServerStatusUpdate -= Listener;
            Assert.Equal(expectedOnline, online);
            Assert.Equal((expectedOnline, expectedMessage), reported);
        }
    }
}
