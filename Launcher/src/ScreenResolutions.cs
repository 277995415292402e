/*
 * Lists the distinct pixel sizes the current display device supports, by calling Win32
 * EnumDisplaySettings with a marshalled DEVMODE struct. GetScreenResolutions walks the mode
 * indices from 0 until the call fails. Each ScreenResolutions instance holds one width/height
 * pair, so modes that differ only in refresh rate or colour depth collapse into one entry.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace Launcher
{
    internal class ScreenResolutions
    {
        internal int ScreenX;
        internal int ScreenY;

        /// <summary>
        /// The sequential ANSI layout follows the Win32 field order. The DllImport below also
        /// defaults to ANSI, so each 32-character name field is marshalled as 32 bytes and the two
        /// sizes agree.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
        internal enum ScreenOrientation
        {
            DMDO_DEFAULT = 0,
            DMDO_90 = 1,
            DMDO_180 = 2,
            DMDO_270 = 3
        }

        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int ENUM_REGISTRY_SETTINGS = -2;

        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(string? deviceName, int modeNum, ref DEVMODE devMode);

        internal ScreenResolutions(int x, int y)
        {
            ScreenX = x;
            ScreenY = y;
        }

        internal static System.Collections.Generic.List<ScreenResolutions> GetScreenResolutions()
        {
            DEVMODE vDevMode = new DEVMODE();
            // The API reads dmSize to learn how large a structure it may fill, so it has to match
            // the managed layout.
            vDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            int i = 0;
            System.Collections.Generic.List<ScreenResolutions> resolutions = new System.Collections.Generic.List<ScreenResolutions>();

            // A null device name means the current display device. The call returns false once the
            // index passes the last mode, which ends the loop.
            while (EnumDisplaySettings(null, i, ref vDevMode))
            {
                // Skips a size that is already listed and keeps the first-seen order; for example,
                // 1920x1080 at 60 Hz and at 144 Hz become one entry.
                if(resolutions.Where(resolution=>resolution.ScreenX==vDevMode.dmPelsWidth&&resolution.ScreenY==vDevMode.dmPelsHeight).Count()==0)
                {
                    resolutions.Add(new ScreenResolutions(vDevMode.dmPelsWidth, vDevMode.dmPelsHeight));
                }
                i++;
            }
            return resolutions;
        }
    }
}
