using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Leaf.Controls.Drawing
{
    /// <summary>
    /// These are flags for LoadLibraryEx. Each is a single bit, so they can be combined.
    /// </summary>
    public enum LoadLibraryFlags : int
    {
        DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
        LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
        LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008,
        LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010
    }

    /// <summary>
    /// These are 16-bit header magic numbers as read from a little-endian field.
    /// </summary>
    public enum HeaderSignatures
    {
        IMAGE_DOS_SIGNATURE = 0x5A4D,      //23117
        IMAGE_OS2_SIGNATURE = 0x454E,      //17742
        IMAGE_NT_SIGNATURE  = 0x4550       //17744
    }

    /// <summary>
    /// The numbers match the Win32 resource type IDs. There are gaps at 13, 15 and 18, so every
    /// value is set explicitly rather than counted.
    /// </summary>
    public enum ResourceType : uint
    {
        RT_CURSOR           = 1,
        RT_BITMAP           = 2,
        RT_ICON             = 3,
        RT_MENU             = 4,
        RT_DIALOG           = 5,
        RT_STRING           = 6,
        RT_FONTDIR          = 7,
        RT_FONT             = 8,
        RT_ACCELERATOR      = 9,
        RT_RCDATA           = 10,
        RT_MESSAGETABLE     = 11,
        RT_GROUP_CURSOR     = 12,
        RT_GROUP_ICON       = 14,
        RT_VERSION          = 16,
        RT_DLGINCLUDE       = 17,
        RT_PLUGPLAY         = 19,
        RT_VXD              = 20,
        RT_ANICURSOR        = 21,
        RT_ANIICON          = 22,
        RT_HTML             = 23
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct IMAGE_DATA_DIRECTORY
    {
        public UInt32 VirtualAddress;
        public UInt32 Size;
    }

    /// <summary>
    /// The color table is fixed at 256 entries, the most an 8-bit palette holds. Images with fewer
    /// colors still marshal all 256.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BITMAPINFO
    {
        public BITMAPINFOHEADER icHeader;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]// 1 UInt32 for each possible color entry (256 max)
        public RGBQUAD[] icColors;
    }

    /// <summary>
    /// An enum indicating the image format of an ICON image
    /// </summary>
    public enum IconImageFormat
    {
        /// <summary>
        /// The values are explicit and not sequential, so they must not be renumbered.
        /// </summary>
        BMP = 0,
        PNG = 5,
        UNKNOWN = 0xFF
    }
    /// <summary>
    /// An enumeration of flags representing the memory allocation types
    /// of resources in Windows Icon libraries.
    /// </summary>
    [Flags]
    public enum ResourceMemoryType : ushort
    {
        /// <summary>
        /// No memory type.
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// The resource is movable
        /// </summary>
        Moveable = 0x0010,

        /// <summary>
        /// The resource is pure.
        /// </summary>
        Pure = 0x0020,

        /// <summary>
        /// The resource should be preloaded
        /// </summary>
        PreLoad = 0x0040,

        /// <summary>
        /// Unknown memory type
        /// </summary>
        Unknown = 0x1C00
    }

}
