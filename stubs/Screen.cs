// Stand-in for Windows Forms' System.Windows.Forms.Screen, which needs a Windows display: the
// primary display is a plain fixed size in pixels. It holds only the members that the launcher calls.
namespace System.Windows.Forms
{
    public class Screen
    {
        public static Screen? PrimaryScreen { get; } = new();
        public System.Drawing.Rectangle Bounds { get; } = new(0, 0, 1920, 1080);
    }
}
