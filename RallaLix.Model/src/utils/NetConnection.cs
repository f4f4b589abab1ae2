using System;
using System.Runtime.InteropServices;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// The network connections folder (netshell, NetCon.h) as NetworkAdapterConfiguration.RestartXP
    /// uses it. Methods keep their native vtable order.
    /// </summary>
    [ComImport, Guid("BA126AD1-2166-11D1-B1D0-00805FC1270E")]
    public class ConnectionManager
    {
    }

    public enum NETCONMGR_ENUM_FLAGS
    {
        NCME_DEFAULT = 0
    }

    [ComImport, Guid("C08956A2-1CD3-11D1-B1C5-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetConnectionManager
    {
        IEnumNetConnection EnumConnections(NETCONMGR_ENUM_FLAGS Flags);
    }

    [ComImport, Guid("C08956A0-1CD3-11D1-B1C5-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumNetConnection
    {
        /// <summary>
        /// Returns S_FALSE (1) with rgelt null once the list is exhausted.
        /// </summary>
        [PreserveSig]
        int Next(uint celt, out INetConnection rgelt, out uint pceltFetched);
    }

    [ComImport, Guid("C08956A1-1CD3-11D1-B1C5-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetConnection
    {
        void Connect();

        void Disconnect();

        void Delete();

        INetConnection Duplicate([MarshalAs(UnmanagedType.LPWStr)] string pszwDuplicateName);

        NETCON_PROPERTIES GetProperties();
    }

    /// <summary>
    /// A class, so GetProperties' out pointer is read and the native copy freed by the marshaller.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class NETCON_PROPERTIES
    {
        public Guid Id;
        public string Name;
        public string DeviceName;
        public int Status;
        public int MediaType;
        public uint Characteristics;
        public Guid ThisObject;
        public Guid UiObject;
    }
}
