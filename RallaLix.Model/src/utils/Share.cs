using System;
using System.Runtime.InteropServices;

namespace RallaLix.Model.utils
{
    [Flags]
    public enum UpdateState
    {
        /// <summary>
        /// CRITICAL is 0, so it sets no bit and a test with &amp; never finds it; compare for
        /// equality instead.
        /// </summary>
        CRITICAL = 0x00,
        UPDATE = 0x01,
        UPGRADE = 0x02,
        NOTHING = 0x04,
        FORCE_AVAILABLE = 0x08,
        FORCE_INSTALL = 0x10,
        AVAILABLE = UPDATE,
        INSTALL = UPGRADE
    }

    public enum WindowsVersion
    {
        Win95,
        Win98,
        WinMe,
        WinNT3,
        WinNT4,
        Win2000,
        WinXP,
        WinVista,
        Win7,
        NONE
    }

    /// <summary>
    /// The values are single bits, but without [Flags] a combined value prints as a number.
    /// </summary>
    public enum UserAction
    {
        None = 0,
        LogIn = 1,
        LogOut = (1 << 1),
        StandBy = (1 << 2),
        Exit = (1 << 3),
        Restart = (1 << 4),
        /// <summary>
        /// Same values as StandBy and Exit, so MainThreadStates stops on LogOut | PowerOff and on
        /// CriticalErr.
        /// </summary>
        PowerOff = StandBy,
        CriticalErr = Exit
    }

    public enum ToolBarStyles
    {
        TBSTYLE_BUTTON = 0,
        TBSTYLE_SEP = 0x0001,
        TBSTYLE_CHECK = 0x0002,
        TBSTYLE_GROUP = 0x0004,
        /// <summary>
        /// Equals 0x0006, both the GROUP and CHECK bits.
        /// </summary>
        TBSTYLE_CHECKGROUP = (TBSTYLE_GROUP | TBSTYLE_CHECK),
        TBSTYLE_DROPDOWN = 0x0008,
        TBSTYLE_AUTOSIZE = 0x0010,
        TBSTYLE_NOPREFIX = 0x0020,
        TBSTYLE_TOOLTIPS = 0x0100,
        TBSTYLE_WRAPABLE = 0x0200,
        TBSTYLE_ALTDRAG = 0x0400,
        TBSTYLE_FLAT = 0x0800,
        TBSTYLE_LIST = 0x1000,
        TBSTYLE_CUSTOMERASE = 0x2000,
        TBSTYLE_REGISTERDROP = 0x4000,
        TBSTYLE_TRANSPARENT = 0x8000,
        /// <summary>
        /// Shares the value 1 with TBSTYLE_SEP because it is an extended style, so Enum.ToString
        /// may return either name.
        /// </summary>
        TBSTYLE_EX_DRAWDDARROWS = 0x00000001
    }

    public enum ToolTipFlags
    {
        TTF_CENTERTIP = 0x0002,
        TTF_RTLREADING = 0x0004,
        TTF_SUBCLASS = 0x0010,
        TTF_TRACK = 0x0020,
        TTF_ABSOLUTE = 0x0080,
        TTF_TRANSPARENT = 0x0100,
        TTF_DI_SETITEM = 0x8000
    }

    public enum TypeShare
    {
        STYPE_DISKTREE = 0,
        STYPE_PRINTQ = 1,
        STYPE_DEVICE = 2,
        STYPE_IPC = 3
    }

    public enum WinState
    {
        SC_MINIMIZE = 0xf020,
        SC_MAXIMIZE = 0xf030,
        SC_RESTORE = 0xf120
    }

    /// <summary>
    /// Native code may keep a pointer to this delegate, so keep the managed instance referenced, or
    /// the garbage collector can free it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate Int64 UnhandledExceptionFilter(IntPtr lpTopLevelExceptionFilter);

    /// <summary>
    /// Sequential layout keeps the fields in the native order, so do not reorder them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _tagPROTOCOLDATA
    {
        public UInt32 grfFlags;
        public UInt32 dwState;
        public IntPtr pData;
        public UInt32 cbData;
    }

    /// <summary>
    /// Only the 64-bit view is declared, which keeps the size at 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _ULARGE_INTEGER
    {
        public UInt64 QuadPart;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _LARGE_INTEGER
    {
        public Int64 QuadPart;
    }
}
