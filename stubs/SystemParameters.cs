// Stand-in for WPF's System.Windows.SystemParameters, which needs a Windows display: the primary
// display is a plain fixed size. It holds only the members that the launcher calls.
namespace System.Windows
{
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth => 1920;
        public static double PrimaryScreenHeight => 1080;
    }
}
