/*
 * Loads the game settings from the registry through RegistryIO into this window's controls, and
 * writes the controls back to the registry when Save is clicked. The constructor calls
 * DisplaySettings, which reads each group into a field and then passes that field to the matching
 * Display method. SaveSettings calls one Save method per group, and each refreshes its field from
 * the controls and hands it to RegistryIO. The fields keep the values read at opening until a save
 * overwrites them. Cancel and Save both close the window, but only Save writes anything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Launcher
{
    public partial class SettingsWindow
    {
        RegistryIO registry;

        int[] quality;
        bool windowMode;
        bool[] soundsActivated;
        int[] soundVolumes;
        double drawDistance;
        int[] resolution;

        /// <summary>
        /// Filled once per window, when the field is initialised.
        /// </summary>
        System.Collections.Generic.List<ScreenResolutions> userResolutions = ScreenResolutions.GetScreenResolutions();

        public SettingsWindow()
        {
            InitializeComponent();
            registry = new RegistryIO();
            // These arrays only keep the fields non-null until DisplaySettings replaces each of
            // them with the array RegistryIO returns.
            quality = new int[4];
            soundsActivated = new bool[3];
            soundVolumes = new int[3];
            resolution = new int[2];

            // The userResolutions field initialiser runs before this constructor body, so the list
            // is already filled when DisplayResolution uses it.
            DisplaySettings();
        }

        private void DisplaySettings()
        {
            // RegistryIO has no instance fields, so this second instance behaves exactly like the
            // one made in the constructor.
            registry = new RegistryIO();

            // A missing value reads as RegistryIO's default, for example volumes of 25 and a draw
            // distance of 1000.
            resolution = registry.GetResolution();
            quality = registry.GetQualitySettings();
            windowMode = registry.IsWindowMode();
            soundsActivated = registry.IsSoundActivated();
            soundVolumes = registry.GetSoundVolumes();
            drawDistance = registry.GetDrawDistance();

            DisplayResolution(userResolutions, resolution);
            DisplayWindowMode(windowMode);
            DisplayQualitySettings(quality);
            DisplayActivatedSound(soundsActivated);
            DisplaySoundVolumes(soundVolumes);
            DisplayDrawDistance(drawDistance);
        }

        private void DisplayResolution(System.Collections.Generic.List<ScreenResolutions> resolutions, int[] gameResolution)
        {
            // OrderBy sorts by width only and is stable, so sizes that share a width, such as
            // 1280x720 and 1280x1024, stay in their enumeration order.
            resolutions = resolutions.OrderBy(o => o.ScreenX).ToList();
            foreach (ScreenResolutions res in resolutions)
            {
                // Items are appended rather than replaced, and the list stays free of repeats
                // because DisplaySettings is called only from the constructor.
                cbResolution.Items.Add(res.ScreenX.ToString() + "x" + res.ScreenY.ToString());
            }
            // Selection matches by text, so a stored size missing from the enumerated list leaves
            // nothing selected.
            cbResolution.SelectedItem = gameResolution[0].ToString() + "x" + gameResolution[1].ToString();
        }

        private void DisplayWindowMode(bool isWindowMode)
        {
            cbWindowMode.IsChecked = isWindowMode;
        }

        private void DisplayQualitySettings(int[] quality)
        {
            // Stored indices index the items directly; a value outside 0..2 throws.
            cbCharacterQuality.SelectedItem = cbCharacterQuality.Items[quality[0]];
            cbLandscapeQuality.SelectedItem = cbLandscapeQuality.Items[quality[1]];
            cbTextureQuality.SelectedItem = cbTextureQuality.Items[quality[2]];
            // Effects are listed High to Low and stored as 6, 3, 1; any other stored value falls
            // back to index 0, High.
            int effectIndex = 0;
            switch (quality[3])
            {
                case 6: effectIndex = 0; break;
                case 3: effectIndex = 1; break;
                case 1: effectIndex = 2; break;
            }
            cbEffectQuality.SelectedItem = cbEffectQuality.Items[effectIndex];
        }
        private void DisplayActivatedSound(bool[] isSoundActivated)
        {
            cbOverallSound.IsChecked = isSoundActivated[0];
            cbMusicSound.IsChecked = isSoundActivated[1];
            cbEffectSound.IsChecked = isSoundActivated[2];
        }
        private void DisplaySoundVolumes(int[] volumes)
        {
            slOverallSound.Value = volumes[0];
            slMusicSound.Value = volumes[1];
            slEffectSound.Value = volumes[2];
        }
        private void DisplayDrawDistance(double distance)
        {
            slDrawDistance.Value = distance;
        }
        private void SaveSettings()
        {
            // Each step reads its own controls and writes its own values, so the order matters
            // only when one throws: the remaining steps are then skipped.
            SaveResolution();
            SaveWindowMode();
            SaveQualitySettings();
            SaveActivatedSound();
            SaveSoundVolumes();
            SaveDrawDistance();
        }

        private void SaveResolution()
        {
            // Reads the combo text as "WIDTHxHEIGHT"; an empty selection makes int.Parse throw.
            string[] resolutionParts = cbResolution.Text.Split("x");
            resolution[0] = int.Parse(resolutionParts[0]);
            resolution[1] = int.Parse(resolutionParts[1]);
            registry.SaveResolution(resolution);
        }
        private void SaveWindowMode()
        {
            // An indeterminate checkbox gives null, which is saved as not windowed.
            windowMode = cbWindowMode.IsChecked ?? false;
            registry.SaveWindowMode(windowMode);
        }
        private void SaveQualitySettings()
        {
            quality[0] = cbCharacterQuality.SelectedIndex;
            quality[1] = cbLandscapeQuality.SelectedIndex;
            quality[2] = cbTextureQuality.SelectedIndex;
            // An unselected effect box (-1) leaves quality[3] as last read from the registry.
            switch (cbEffectQuality.SelectedIndex)
            {
                case 0: quality[3] = 6; break;
                case 1: quality[3] = 3; break;
                case 2: quality[3] = 1; break;
            };
            registry.SaveQualitySettings(quality);
        }
        private void SaveActivatedSound()
        {
            // A null IsChecked is saved as off, which RegistryIO stores as 0.
            soundsActivated[0] = cbOverallSound.IsChecked ?? false;
            soundsActivated[1] = cbMusicSound.IsChecked ?? false;
            soundsActivated[2] = cbEffectSound.IsChecked ?? false;

            registry.SaveSoundActivation(soundsActivated);
        }

        private void SaveSoundVolumes()
        {
            // The cast truncates the slider value, so 37.8 is saved as 37.
            soundVolumes[0] = (int)slOverallSound.Value;
            soundVolumes[1] = (int)slMusicSound.Value;
            soundVolumes[2] = (int)slEffectSound.Value;

            registry.SaveSoundVolumes(soundVolumes);
        }
        private void SaveDrawDistance()
        {
            // Converts the 500..2000 slider to thousands, e.g. 1250 becomes 1.25, the form
            // GetDrawDistance expects.
            drawDistance = Math.Round(slDrawDistance.Value / 1000, 3);

            registry.SaveDrawDistance(drawDistance);
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // If any save step throws, execution never reaches Close and the window stays open.
            SaveSettings();
            // The window closes right after, so this text is not seen.
            lblSettingsStatus.Content = "Settings saved!";
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each hover builds a new brush, and the leave handler sets a fixed colour instead of
            // restoring one saved from before the hover.
            btnSave.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(231, 118, 37));
        }

        private void btnSave_MouseLeave(object sender, MouseEventArgs e)
        {
            btnSave.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(241, 109, 38));
        }

        private void btnCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            btnCloseHover.Opacity = 0.7;
            // Hovering fills the overlay shape and sets its opacity to 0.7. Leaving makes the fill
            // transparent again and restores full opacity.
            btnCloseHover.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 70, 34));
        }

        private void btnCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCloseHover.Opacity = 1;
            btnCloseHover.Fill = System.Windows.Media.Brushes.Transparent;
        }
    }
}
