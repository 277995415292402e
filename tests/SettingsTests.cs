/*
 * Writes every setting through one RegistryIO and reads it back through a second, then checks the
 * defaults that first start-up stores, all against the in-memory registry that LauncherTest
 * empties before each test. One test changes the current culture, so the culture is captured when
 * the test object is built and put back in Dispose, ahead of the base cleanup.
 */
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// RegistryIO as SettingsWindow and the main window use it.
    /// </summary>
    public class SettingsTests : LauncherTest
    {
        private readonly CultureInfo previousCulture = CultureInfo.CurrentCulture;

        public override void Dispose()
        {
            CultureInfo.CurrentCulture = previousCulture;
            base.Dispose();
        }

        [Fact]
        public void SavedSettingsReadBackUnderTheGameKey()
        {
            // Fixes the culture so the stored text of 1.25, checked below as "1.25", does not
            // depend on the machine's number format.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            RegistryIO registry = new();
            registry.SaveResolution([1280, 720]);
            registry.SaveWindowMode(false);
            registry.SaveQualitySettings([0, 1, 2, 3]);
            registry.SaveSoundActivation([true, false, true]);
            registry.SaveSoundVolumes([10, 20, 30]);
            registry.SaveDrawDistance(1.25);

            // A second instance makes the checks cover what reached the registry, not only what
            // the first object holds.
            RegistryIO reread = new();
            Assert.Equal([1280, 720], reread.GetResolution());
            Assert.False(reread.IsWindowMode());
            Assert.Equal([0, 1, 2, 3], reread.GetQualitySettings());
            Assert.Equal([true, false, true], reread.IsSoundActivated());
            Assert.Equal([10, 20, 30], reread.GetSoundVolumes());
            // A saved 1.25 reads back as 1250, the stored number times 1000.
            Assert.Equal(1250, reread.GetDrawDistance());
            // The height comes back as an int, which in the stub means it was stored as DWord; the
            // draw distance comes back as text, meaning String.
            Assert.Equal(720, Registry.GetValue(PathStorage.RegistryPath, RegistryIO.screenY, null));
            Assert.Equal("1.25", Registry.GetValue(PathStorage.RegistryPath, RegistryIO.drawDistance, null));
        }

        [Fact]
        public void FirstStartStoresDisplaySizeAndKeepsSavedResolution()
        {
            RegistryIO.CheckForFirstStartUp();

            RegistryIO registry = new();
            // The expected size is the stub Screen's fixed primary display, 1920 by 1080.
            Assert.Equal([Screen.PrimaryScreen!.Bounds.Width, Screen.PrimaryScreen.Bounds.Height], registry.GetResolution());
            Assert.True(registry.IsWindowMode());
            Assert.Equal([2, 2, 2, 6], registry.GetQualitySettings());
            Assert.Equal([true, true, true], registry.IsSoundActivated());
            Assert.Equal([25, 25, 25], registry.GetSoundVolumes());
            Assert.Equal(1000, registry.GetDrawDistance());

            // After a resolution is saved, a second CheckForFirstStartUp must leave 1280 by 720 in
            // place rather than writing the display size again.
            registry.SaveResolution([1280, 720]);
            RegistryIO.CheckForFirstStartUp();
            Assert.Equal([1280, 720], registry.GetResolution());
        }
    }
}
