/*
 * Reads and writes the launcher's resolution, window mode, quality, sound, draw-distance and
 * version settings as named values under a single registry key. Each getter pairs with a setter
 * that uses the same value names and the same array order, storing DWORD or string values.
 * Registry.GetValue returns null when the key is absent and the supplied default when only the
 * value is absent, so most reads add ?? with that same default to cover both cases.
 * CheckForFirstStartUp seeds the resolution from the primary screen when no usable one is stored.
 */
namespace Launcher
{
    internal class RegistryIO
    {
        /// <summary>
        /// All reads and writes go to this full key path; Registry.SetValue creates the key if it
        /// does not exist yet.
        /// </summary>
        private const string registryLocation = PathStorage.RegistryPath;

        internal const string screenX = "ScreenX";
        internal const string screenY = "ScreenY";

        internal const string windowMode = "WindowedMode";

        internal const string qualityObj = "ObjDetail";
        internal const string qualityMap = "MapDETAIL";
        internal const string qualityTexture = "TextureDetail";
        internal const string qualitySfx = "SfxDETAIL";

        internal const string soundOverall = "MASTER";
        internal const string soundMusic = "BGM";
        internal const string soundSounds = "SOUND";
        internal const string soundOverallValue = "MainVolume";
        internal const string soundMusicValue = "BGMVolume";
        internal const string soundSoundsValue = "SFXVolume";

        internal const string drawDistance = "OBJRange";

        internal const string version = "version";


        /// <summary>
        /// Returns {width, height}. Either entry is 0 when the key or the value is missing, which
        /// is the state CheckForFirstStartUp treats as unset.
        /// </summary>
        internal int[] GetResolution()
        {
            int[] resolution = new int[2]
            {
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,screenX,0)??0,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,screenY,0)??0
            };
            return resolution;
        }

        /// <summary>
        /// If either stored dimension is missing or 0, both are overwritten with the primary screen
        /// size. For example, a stored width of 1920 with no height yields the screen's width and
        /// height, not a mix of old and new values.
        /// </summary>
        internal static void CheckForFirstStartUp()
        {
            int[] userResolution = new int[2];
            // KeyExists is false only when the key itself is missing; the entry then stays 0 and
            // the block below writes the screen size.
            if (KeyExists(screenX))
            {
                userResolution[0] = (int?)Microsoft.Win32.Registry.GetValue(registryLocation, screenX, 0) ?? 0;
            }
            if (KeyExists(screenY))
            {
                userResolution[1] = (int?)Microsoft.Win32.Registry.GetValue(registryLocation, screenY, 0) ?? 0;
            }
            if (userResolution[0] == 0 || userResolution[1] == 0)
            {
                // The screen bounds are in pixels, as the modes listed by ScreenResolutions are, also
                // on a scaled display.
                userResolution[0] = System.Windows.Forms.Screen.PrimaryScreen!.Bounds.Width;
                userResolution[1] = System.Windows.Forms.Screen.PrimaryScreen!.Bounds.Height;
                // Written as DWORD so that the (int?) casts in the readers get a boxed int back.
                Microsoft.Win32.Registry.SetValue(registryLocation, screenX, userResolution[0], Microsoft.Win32.RegistryValueKind.DWord);
                Microsoft.Win32.Registry.SetValue(registryLocation, screenY, userResolution[1], Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
        /// <summary>
        /// A missing value defaults to "TRUE", meaning windowed. A missing key yields null and so
        /// false. The comparison is case-sensitive, so only the exact text written by
        /// SaveWindowMode counts as true.
        /// </summary>
        internal bool IsWindowMode()
        {
            if (Microsoft.Win32.Registry.GetValue(registryLocation,windowMode,"TRUE") as string=="TRUE")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The order is object, map, texture, SFX detail, matching the indices SaveQualitySettings
        /// writes; the defaults are 2, 2, 2 and 6.
        /// </summary>
        internal int[] GetQualitySettings()
        {
            int[] quality = new int[4]
            {
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,qualityObj,2)??2,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,qualityMap,2)??2,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,qualityTexture,2)??2,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,qualitySfx,6)??6
            };
            return quality;
        }

        /// <summary>
        /// The order is master, music, sounds. Only a stored 1 counts as on, so 0 or any other
        /// number is off, and a missing value defaults to on.
        /// </summary>
        internal bool[] IsSoundActivated()
        {
            bool[] soundActivations = new bool[3];

            int[] soundSettings = new int[3]
            {
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,soundOverall,1)??1,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,soundMusic,1)??1,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,soundSounds,1)??1,
            };

            for (int i = 0; i < soundSettings.Length; i++)
            {
                if (soundSettings[i] == 1)
                {
                    soundActivations[i] = true;
                }
                else
                {
                    soundActivations[i] = false;
                }
            }
            return soundActivations;
        }

        /// <summary>
        /// The order is master, music, sounds, matching SaveSoundVolumes; each volume defaults to
        /// 25.
        /// </summary>
        internal int[] GetSoundVolumes()
        {
            int[] volumes = new int[3]
            {
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,soundOverallValue,25)??25,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,soundMusicValue,25)??25,
                (int?)Microsoft.Win32.Registry.GetValue(registryLocation,soundSoundsValue,25)??25
            };

            return volumes;
        }

        /// <summary>
        /// The stored number is in thousands: the text "1.5" gives 1500. A missing key, a missing
        /// value (default 1) or text that does not parse all give 1000.
        /// </summary>
        internal double GetDrawDistance()
        {
            object? storedDistance = Microsoft.Win32.Registry.GetValue(registryLocation, drawDistance, 1);
            if (storedDistance == null)
            {
                return 1000;
            }
            // SaveDrawDistance writes a dot as the decimal separator, so the text is read back with
            // the invariant culture, whatever the current culture is.
            if (double.TryParse(storedDistance.ToString() ?? "1", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double x))
            {
                return x *1000;
            }
            return 1000;
        }

        /// <summary>
        /// Expects width at index 0 and height at index 1, the same layout GetResolution returns.
        /// </summary>
        internal void SaveResolution(int[] resolution)
        {
            Microsoft.Win32.Registry.SetValue(registryLocation, screenX, resolution[0], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, screenY, resolution[1], Microsoft.Win32.RegistryValueKind.DWord);
        }
        /// <summary>
        /// Stores the exact upper-case text that IsWindowMode compares against, as a string value.
        /// </summary>
        internal void SaveWindowMode(bool isWindowMode)
        {
            string status;
            if (isWindowMode)
            {
                status = "TRUE";
            }
            else
            {
                status = "FALSE";
            }
            Microsoft.Win32.Registry.SetValue(registryLocation, windowMode, status, Microsoft.Win32.RegistryValueKind.String);
        }
        internal void SaveQualitySettings(int[] quality)
        {
            Microsoft.Win32.Registry.SetValue(registryLocation, qualityObj, quality[0], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, qualityMap, quality[1], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, qualityTexture, quality[2], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, qualitySfx, quality[3], Microsoft.Win32.RegistryValueKind.DWord);
        }
        /// <summary>
        /// Maps true to 1 and false to 0, the values IsSoundActivated reads. If the input is
        /// shorter than three, the remaining entries stay 0 and are saved as off.
        /// </summary>
        internal void SaveSoundActivation(bool[] soundActivationState)
        {
            int[] soundSettings = new int[3];

            for (int i = 0; i < soundActivationState.Length; i++)
            {
                soundSettings[i] = soundActivationState[i] ? 1 : 0;
            }

            Microsoft.Win32.Registry.SetValue(registryLocation, soundOverall, soundSettings[0], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, soundMusic, soundSettings[1], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, soundSounds, soundSettings[2], Microsoft.Win32.RegistryValueKind.DWord);
        }

        internal void SaveSoundVolumes(int[] volumes)
        {
            Microsoft.Win32.Registry.SetValue(registryLocation, soundOverallValue, volumes[0], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, soundMusicValue, volumes[1], Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(registryLocation, soundSoundsValue, volumes[2], Microsoft.Win32.RegistryValueKind.DWord);
        }

        /// <summary>
        /// Saves the number unscaled with a dot as the separator. For example, 1.5 is stored as
        /// "1.5" and GetDrawDistance reads it back as 1500.
        /// </summary>
        internal void SaveDrawDistance(double drawDistanceValue)
        {
            string drawDistanceText = drawDistanceValue.ToString(new System.Globalization.CultureInfo("en-US"));
            Microsoft.Win32.Registry.SetValue(registryLocation, drawDistance, drawDistanceText, Microsoft.Win32.RegistryValueKind.String);
        }
        /// <summary>
        /// Returns "0.0.0" when the key or the value is missing, or when the stored value is not a
        /// string, because as string then yields null.
        /// </summary>
        internal static string GetLocalVersion()
        {
            string localVersion = "0.0.0";
            if (KeyExists(version))
            {
                localVersion = Microsoft.Win32.Registry.GetValue(registryLocation, version,"0.0.0") as string ?? "0.0.0";
            }
            return localVersion;
        }
        internal static void SetLocalVersion(string newVersion)
        {
            Microsoft.Win32.Registry.SetValue(registryLocation, version, newVersion, Microsoft.Win32.RegistryValueKind.String);
        }
        /// <summary>
        /// True when the Settings key exists, also when the value is missing under it, since
        /// GetValue then returns the default; only a missing key gives null and so false.
        /// </summary>
        static private bool KeyExists(string valueName)
        {
            if (Microsoft.Win32.Registry.GetValue(registryLocation, valueName, 0)!=null)
            {
                return true;
            }
            return false;
        }
    }
}
