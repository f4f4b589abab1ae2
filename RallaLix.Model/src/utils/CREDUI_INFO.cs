using System;
using System.Runtime.InteropServices;


namespace RallaLix.Model.utils
{
    /// <summary>
    /// Holds information used in credential management UI functions. 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CREDUI_INFO
    {
        /// <summary>
        /// Set cbSize to Marshal.SizeOf(typeof(CREDUI_INFO)) before passing it to native code.
        /// LPTStr is wide here because CharSet is Unicode.
        /// </summary>
        public Int32 cbSize;
        public IntPtr hwndParent;
        [MarshalAs(UnmanagedType.LPTStr)] public String pszMessageText;
        [MarshalAs(UnmanagedType.LPTStr)] public String pszCaptionText;
        public IntPtr hbmBanner;
    }
}
