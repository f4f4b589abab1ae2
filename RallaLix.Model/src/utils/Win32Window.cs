using System;
using System.Windows.Forms;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// A native window handle as a WinForms owner.
    /// </summary>
    public class Win32Window : IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
