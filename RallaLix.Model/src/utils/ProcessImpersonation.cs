using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Runs code as the user of the desktop shell (explorer), so that what it starts belongs to
    /// that user. Without a shell process the code runs as the current user.
    /// </summary>
    public class ProcessImpersonation : IDisposable
    {
        private const uint TOKEN_DUPLICATE = 0x0002;
        private const uint TOKEN_IMPERSONATE = 0x0004;
        private const uint TOKEN_QUERY = 0x0008;

        private IntPtr token = IntPtr.Zero;

        public object Impersonate(DalvaViaMethodInvoker method)
        {
            Process[] shells = Process.GetProcessesByName("explorer");
            if (shells.Length == 0 || !OpenProcessToken(shells[0].Handle, TOKEN_DUPLICATE | TOKEN_IMPERSONATE | TOKEN_QUERY, out token))
            {
                return method();
            }
            using (WindowsIdentity.Impersonate(token))
            {
                return method();
            }
        }

        public void Dispose()
        {
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
                token = IntPtr.Zero;
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr process, uint access, out IntPtr token);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
