using System;
using System.Runtime.InteropServices;

namespace Leaf.Controls.Drawing
{
    /// <summary>
    /// The Win32 BITMAPINFOHEADER and RGBQUAD layouts that BITMAPINFO is built from.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BITMAPINFOHEADER
    {
        public UInt32 biSize;
        public Int32 biWidth;
        public Int32 biHeight;
        public UInt16 biPlanes;
        public UInt16 biBitCount;
        public UInt32 biCompression;
        public UInt32 biSizeImage;
        public Int32 biXPelsPerMeter;
        public Int32 biYPelsPerMeter;
        public UInt32 biClrUsed;
        public UInt32 biClrImportant;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RGBQUAD
    {
        public Byte rgbBlue;
        public Byte rgbGreen;
        public Byte rgbRed;
        public Byte rgbReserved;
    }
}
