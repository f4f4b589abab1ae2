using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// The Windows functions the parts call. Most are the native calls themselves; the others are
    /// small wrappers that take managed arguments and return success as a bool.
    /// </summary>
    public static class Win32API
    {
        public static readonly Guid CATID_SafeForScripting = new Guid("7DD95801-9882-11CF-9FA9-00AA006C42C4");
        public static readonly Guid CATID_SafeForInitializing = new Guid("7DD95802-9882-11CF-9FA9-00AA006C42C4");

        #region user32

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, int bRepaint);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int GetSysColor(int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, string lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

        #endregion

        #region shell32

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, IntPtr pszPath);

        [DllImport("shell32.dll")]
        public static extern int SHGetMalloc([Out, MarshalAs(UnmanagedType.LPArray)] IMalloc[] ppMalloc);

        [DllImport("shell32.dll")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, ref IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHBrowseForFolder([In] BROWSEINFO lpbi);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder pszPath);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBSTR(ref STRRET pstr, IntPtr pidl, [MarshalAs(UnmanagedType.BStr)] out string pbstr);

        /// <summary>
        /// Opens an Explorer window on the folder that holds path, with path selected.
        /// </summary>
        public static bool SHOpenFolderAndSelectItems(string path, int flags)
        {
            IntPtr pidl = ILCreateFromPath(path);
            if (pidl == IntPtr.Zero)
            {
                return false;
            }
            int hr = SHOpenFolderAndSelectItems(pidl, 0, null, flags);
            ILFree(pidl);
            return hr == 0;
        }

        [DllImport("shell32.dll", EntryPoint = "ILCreateFromPathW", CharSet = CharSet.Unicode)]
        private static extern IntPtr ILCreateFromPath(string pszPath);

        [DllImport("shell32.dll")]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr[] apidl, int dwFlags);

        [DllImport("shell32.dll")]
        private static extern void ILFree(IntPtr pidl);

        #endregion

        #region iphlpapi

        [DllImport("iphlpapi.dll")]
        public static extern uint AddIPAddress(uint Address, uint IpMask, int IfIndex, out UIntPtr NTEContext, out UIntPtr NTEInstance);

        [DllImport("iphlpapi.dll")]
        public static extern int CreateIpForwardEntry(IntPtr pRoute);

        /// <summary>
        /// The first TCP port from startPort on, within attempts ports, that nothing listens on;
        /// -1 when there is none.
        /// </summary>
        public static int GetNextVacantPort(int startPort, uint attempts)
        {
            IPEndPoint[] listeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            for (long port = startPort; port < startPort + (long)attempts && port <= IPEndPoint.MaxPort; port++)
            {
                if (!Array.Exists(listeners, delegate(IPEndPoint ep) { return ep.Port == port; }))
                {
                    return (int)port;
                }
            }
            return -1;
        }

        #endregion

        #region kernel32 / advapi32

        public static bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize)
        {
            return SetProcessWorkingSetSize(process, new IntPtr(minimumWorkingSetSize), new IntPtr(maximumWorkingSetSize));
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr hProcess, IntPtr dwMinimumWorkingSetSize, IntPtr dwMaximumWorkingSetSize);

        /// <summary>
        /// Starts workDir\appName with args as the user of the desktop shell (explorer), and waits
        /// up to waitForInputIdle ms for its first input idle. On failure message holds the reason.
        /// </summary>
        public static bool CreateProcessAsUser(string appName, string workDir, string args, out string message, int waitForInputIdle)
        {
            message = string.Empty;
            IntPtr shellToken = IntPtr.Zero;
            IntPtr userToken = IntPtr.Zero;
            Process[] shells = Process.GetProcessesByName("explorer");
            bool result = shells.Length != 0
                && OpenProcessToken(shells[0].Handle, TOKEN_DUPLICATE, out shellToken)
                && DuplicateTokenEx(shellToken, TOKEN_ALL_ACCESS, IntPtr.Zero, SecurityImpersonation, TOKEN_TYPE.TokenPrimary, out userToken);
            if (result)
            {
                STARTUPINFO si = new STARTUPINFO();
                si.cb = Marshal.SizeOf(si);
                si.lpDesktop = @"winsta0\default";
                PROCESS_INFORMATION pi;
                StringBuilder cmdLine = new StringBuilder(string.Format("\"{0}\" {1}", Path.Combine(workDir, appName), args).Trim());
                result = CreateProcessAsUser(userToken, null, cmdLine, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, workDir, ref si, out pi);
                if (result)
                {
                    if (waitForInputIdle > 0)
                    {
                        WaitForInputIdle(pi.hProcess, (uint)waitForInputIdle);
                    }
                    CloseHandle(pi.hThread);
                    CloseHandle(pi.hProcess);
                }
            }
            if (!result)
            {
                message = shells.Length == 0 ? "No desktop shell process." : new Win32Exception().Message;
            }
            if (shellToken != IntPtr.Zero) CloseHandle(shellToken);
            if (userToken != IntPtr.Zero) CloseHandle(userToken);
            return result;
        }

        private const uint TOKEN_DUPLICATE = 0x0002;
        private const uint TOKEN_ALL_ACCESS = 0x000F01FF;
        private const int SecurityImpersonation = 2;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr ProcessHandle, uint DesiredAccess, out IntPtr TokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes, int ImpersonationLevel, TOKEN_TYPE TokenType, out IntPtr phNewToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, StringBuilder lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("user32.dll")]
        private static extern uint WaitForInputIdle(IntPtr hProcess, uint dwMilliseconds);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        #endregion

        #region Component categories

        /// <summary>
        /// Registers the component category catid with its description (ICatRegister).
        /// </summary>
        public static bool CreateComponentCategory(Guid catid, string description)
        {
            CATEGORYINFO info = new CATEGORYINFO();
            info.catid = catid;
            info.lcid = 0x0409;
            info.szDescription = description;
            return ((ICatRegister)new StdComponentCategoriesMgr()).RegisterCategories(1, new CATEGORYINFO[] { info }) >= 0;
        }

        public static void RegisterCLSIDInCategory(Guid clsid, Guid catid)
        {
            ((ICatRegister)new StdComponentCategoriesMgr()).RegisterClassImplCategories(ref clsid, 1, new Guid[] { catid });
        }

        public static void UnRegisterCLSIDInCategory(Guid clsid, Guid catid)
        {
            ((ICatRegister)new StdComponentCategoriesMgr()).UnRegisterClassImplCategories(ref clsid, 1, new Guid[] { catid });
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CATEGORYINFO
        {
            public Guid catid;
            public uint lcid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szDescription;
        }

        [ComImport, Guid("0002E005-0000-0000-C000-000000000046")]
        private class StdComponentCategoriesMgr
        {
        }

        [ComImport, Guid("0002E012-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ICatRegister
        {
            [PreserveSig]
            int RegisterCategories(int cCategories, [MarshalAs(UnmanagedType.LPArray)] CATEGORYINFO[] rgCategoryInfo);

            [PreserveSig]
            int UnRegisterCategories(int cCategories, [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);

            [PreserveSig]
            int RegisterClassImplCategories(ref Guid rclsid, int cCategories, [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);

            [PreserveSig]
            int UnRegisterClassImplCategories(ref Guid rclsid, int cCategories, [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);
        }

        #endregion
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SECURITY_ATTRIBUTES
    {
        public int nLength;
        public IntPtr lpSecurityDescriptor;
        public int bInheritHandle;
    }

    /// <summary>
    /// A row of the IPv4 routing table (CreateIpForwardEntry).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_IPFORWARDROW
    {
        public uint dwForwardDest;
        public uint dwForwardMask;
        public uint dwForwardPolicy;
        public uint dwForwardNextHop;
        public int dwForwardIfIndex;
        public uint dwForwardType;
        public uint dwForwardProto;
        public uint dwForwardAge;
        public uint dwForwardNextHopAS;
        public int dwForwardMetric1;
        public int dwForwardMetric2;
        public int dwForwardMetric3;
        public int dwForwardMetric4;
        public int dwForwardMetric5;
    }

    /// <summary>
    /// Callback of the shell folder browser (SHBrowseForFolder).
    /// </summary>
    public delegate int BrowseCallbackProc(IntPtr hwnd, int msg, IntPtr lParam, IntPtr lpData);

    /// <summary>
    /// Argument of SHBrowseForFolder; a class, so it is passed by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class BROWSEINFO
    {
        public IntPtr hwndOwner;
        public IntPtr pidlRoot;
        public IntPtr pszDisplayName;
        public string lpszTitle;
        public int ulFlags;
        public BrowseCallbackProc lpfn;
        public IntPtr lParam;
        public int iImage;
    }

    /// <summary>
    /// The shell allocator; ID lists the shell returns are freed with Free.
    /// </summary>
    [ComImport, Guid("00000002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMalloc
    {
        [PreserveSig]
        IntPtr Alloc(int cb);

        [PreserveSig]
        IntPtr Realloc(IntPtr pv, int cb);

        [PreserveSig]
        void Free(IntPtr pv);
    }
}
