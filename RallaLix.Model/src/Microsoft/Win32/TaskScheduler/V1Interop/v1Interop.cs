namespace Microsoft.Win32.TaskScheduler.V1Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Xml.Serialization;

    internal struct Daily
    {
        public ushort DaysInterval;
    }

    [ComImport, SuppressUnmanagedCodeSecurity, Guid("148BD528-A2AB-11CE-B11F-00AA00530503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumWorkItems
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as is, so success codes such as S_FALSE reach the caller
        /// and are not thrown.
        /// </summary>
        [PreserveSig]
        int Next([In] uint RequestCount, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPWStr, SizeParamIndex=2)] out string[] Names, out uint Fetched);
        void Skip([In] uint Count);
        void Reset();
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumWorkItems Clone();
    }
}
