using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Creates and starts the Windows service (or driver) called name. Failures throw
    /// Win32Exception; a service that exists already or runs already is no failure.
    /// </summary>
    public class ServiceControlManager : IDisposable
    {
        private const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const uint SERVICE_ALL_ACCESS = 0xF01FF;
        private const int ERROR_SERVICE_ALREADY_RUNNING = 1056;
        private const int ERROR_SERVICE_EXISTS = 1073;

        private readonly string name;
        private IntPtr manager;

        public ServiceControlManager(string name)
        {
            this.name = name;
            manager = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (manager == IntPtr.Zero)
                throw new Win32Exception();
        }

        public void StartService()
        {
            Start(OpenService(manager, name, SERVICE_ALL_ACCESS));
        }

        public void CreateAndStartService(string displayName, ServiceType type, ServiceStart start, ServiceError error, string path)
        {
            IntPtr service = CreateService(manager, name, displayName, SERVICE_ALL_ACCESS, type, start, error, path, null, IntPtr.Zero, null, null, null);
            if (service == IntPtr.Zero && Marshal.GetLastWin32Error() == ERROR_SERVICE_EXISTS)
                service = OpenService(manager, name, SERVICE_ALL_ACCESS);
            Start(service);
        }

        public void Dispose()
        {
            if (manager != IntPtr.Zero)
                CloseServiceHandle(manager);
            manager = IntPtr.Zero;
        }

        private static void Start(IntPtr service)
        {
            if (service == IntPtr.Zero)
                throw new Win32Exception();
            try
            {
                if (!StartService(service, 0, null) && Marshal.GetLastWin32Error() != ERROR_SERVICE_ALREADY_RUNNING)
                    throw new Win32Exception();
            }
            finally
            {
                CloseServiceHandle(service);
            }
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machine, string database, uint access);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr manager, string name, uint access);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateService(IntPtr manager, string name, string displayName, uint access, ServiceType type, ServiceStart start,
            ServiceError error, string path, string loadOrderGroup, IntPtr tagId, string dependencies, string user, string password);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartService(IntPtr service, int argc, string[] argv);

        [DllImport("advapi32.dll")]
        private static extern bool CloseServiceHandle(IntPtr handle);
    }
}
