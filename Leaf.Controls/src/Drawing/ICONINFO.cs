using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Leaf.Controls.Drawing
{
    /// <summary>
    /// The field order must match the Win32 ICONINFO structure, since it is laid out sequentially
    /// for interop.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ICONINFO
    {
        public bool fIcon;           // Specifies whether this structure defines an icon or a cursor
        public UInt32 xHotspot;      // Specifies the x-coordinate of a cursor's hot spot
        public UInt32 yHotspot;      // Specifies the y-coordinate of the cursor's hot spot
        public IntPtr hbmMask;     // (HBITMAP) Specifies the icon bitmask bitmap
        public IntPtr hbmColor;    // (HBITMAP) Handle to the icon color bitmap
    }
}
