using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RallaLix.Model.utils
{
    public enum ResourceScope
    {
        RESOURCE_CONNECTED = 1,
        RESOURCE_GLOBALNET,
        RESOURCE_REMEMBERED
    }

    public enum ResourceType
    {
        RESOURCETYPE_ANY,
        RESOURCETYPE_DISK,
        RESOURCETYPE_PRINT
    }

    [Flags]
    public enum ResourceUsage
    {
        RESOURCEUSAGE_CONNECTABLE = 0x01,
        RESOURCEUSAGE_CONTAINER = 0x02,
        RESOURCEUSAGE_ATTACHED = 0x10
    }

    public enum ResourceDisplayType
    {
        RESOURCEDISPLAYTYPE_GENERIC,
        RESOURCEDISPLAYTYPE_DOMAIN,
        RESOURCEDISPLAYTYPE_SERVER,
        RESOURCEDISPLAYTYPE_SHARE
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class NETRESOURCE
    {
        public ResourceScope dwScope;
        public ResourceType dwType;
        public ResourceDisplayType dwDisplayType;
        public ResourceUsage dwUsage;
        public string lpLocalName;
        public string lpRemoteName;
        public string lpComment;
        public string lpProvider;
    }

    /// <summary>
    /// Maps a share (ShareName, a UNC path) to a local drive letter (LocalDrive, "Z:"; null connects
    /// without a letter) through the Windows networking API. Failures throw Win32Exception.
    /// </summary>
    public class NetworkDrive : IDisposable
    {
        private const int CONNECT_UPDATE_PROFILE = 0x01;
        private const int CONNECT_INTERACTIVE = 0x08;
        private const int CONNECT_PROMPT = 0x10;
        private const int CONNECT_COMMANDLINE = 0x800;
        private const int CONNECT_CMD_SAVECRED = 0x1000;
        private const int ERROR_NO_MORE_ITEMS = 259;

        public bool Force;
        public bool Persistent;
        public bool PromptForCredentials;
        public bool SaveCredentials;
        public string LocalDrive;
        public string ShareName;

        /// <summary>
        /// The last drive letter from Z: down that is not in use.
        /// </summary>
        public string GetAvailableDrive()
        {
            List<string> used = new List<string>(Environment.GetLogicalDrives());
            for (char letter = 'Z'; letter > 'C'; letter--)
            {
                if (!used.Exists(d => char.ToUpper(d[0]) == letter))
                    return letter + ":";
            }
            return null;
        }

        public void MapDrive()
        {
            MapDrive(null, null);
        }

        public void MapDrive(string password)
        {
            MapDrive(null, password);
        }

        public void MapDrive(string username, string password)
        {
            NETRESOURCE resource = new NETRESOURCE();
            resource.dwType = ResourceType.RESOURCETYPE_DISK;
            resource.lpLocalName = LocalDrive;
            resource.lpRemoteName = ShareName;
            int flags = (Persistent ? CONNECT_UPDATE_PROFILE : 0) | (PromptForCredentials ? CONNECT_INTERACTIVE | CONNECT_PROMPT : 0)
                | (SaveCredentials ? CONNECT_CMD_SAVECRED | CONNECT_COMMANDLINE : 0);
            Check(WNetAddConnection2(resource, password, username, flags));
        }

        public void UnMapDrive()
        {
            Check(WNetCancelConnection2(LocalDrive, Persistent ? CONNECT_UPDATE_PROFILE : 0, Force));
        }

        public IEnumerable<DriveInfo> GetDrives()
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Network)
                    yield return drive;
            }
        }

        /// <summary>
        /// The share a network drive is mapped to.
        /// </summary>
        public string GetPath(DriveInfo drive)
        {
            StringBuilder remote = new StringBuilder(260);
            int length = remote.Capacity;
            Check(WNetGetConnection(drive.Name.TrimEnd('\\'), remote, ref length));
            return remote.ToString();
        }

        public IEnumerable<NETRESOURCE> GetNetworkDrives(ResourceScope scope, ResourceType type, ResourceUsage usage, ResourceDisplayType displayType)
        {
            List<NETRESOURCE> result = new List<NETRESOURCE>();
            IntPtr handle;
            Check(WNetOpenEnum(scope, type, usage, IntPtr.Zero, out handle));
            IntPtr buffer = Marshal.AllocHGlobal(16384);
            try
            {
                while (true)
                {
                    int count = 1;
                    int size = 16384;
                    int ret = WNetEnumResource(handle, ref count, buffer, ref size);
                    if (ret == ERROR_NO_MORE_ITEMS)
                        break;
                    Check(ret);
                    NETRESOURCE resource = (NETRESOURCE)Marshal.PtrToStructure(buffer, typeof(NETRESOURCE));
                    if (resource.dwDisplayType == displayType)
                        result.Add(resource);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                WNetCloseEnum(handle);
            }
            return result;
        }

        public void Dispose()
        {
        }

        private static void Check(int ret)
        {
            if (ret != 0)
                throw new Win32Exception(ret);
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE resource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetOpenEnum(ResourceScope scope, ResourceType type, ResourceUsage usage, IntPtr resource, out IntPtr handle);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetEnumResource(IntPtr handle, ref int count, IntPtr buffer, ref int size);

        [DllImport("mpr.dll")]
        private static extern int WNetCloseEnum(IntPtr handle);
    }
}
