using System;
using System.Runtime.InteropServices;
using RallaLix.Model.utils;

namespace Leaf.Controls.Utils
{
    /// <summary>
    /// Shell declarations behind FolderBrowserDialogExt and its folder filter.
    /// </summary>
    [Flags]
    public enum BrowseFlags
    {
        BIF_NEWDIALOGSTYLE = 0x0040,
        BIF_NONEWFOLDERBUTTON = 0x0200
    }

    [Flags]
    public enum SHCONTF
    {
        SHCONTF_FOLDERS = 0x0020
    }

    public enum HResult
    {
        S_OK = 0
    }

    public static class ShellGUIDs
    {
        /// <summary>
        /// Not readonly: QueryInterface takes it by ref.
        /// </summary>
        public static Guid IID_IFolderFilterSite = new Guid("C0A651F5-B48B-11d2-B5ED-006097C686F6");
    }

    [ComImport, Guid("C0A651F5-B48B-11d2-B5ED-006097C686F6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFolderFilterSite
    {
        void SetFilter([MarshalAs(UnmanagedType.IUnknown)] object punk);
    }

    [ComImport, Guid("9CC22886-DC8E-11d2-B1D0-00C04F8EEB3E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFolderFilter
    {
        [PreserveSig]
        int ShouldShow([MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr pidlItem);

        [PreserveSig]
        int GetEnumFlags([MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags);
    }

    /// <summary>
    /// Only GetDisplayNameOf is called; the gap keeps its slot after the eight methods before it.
    /// </summary>
    [ComImport, Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellFolder
    {
        void _VtblGap1_8();

        [PreserveSig]
        int GetDisplayNameOf(IntPtr pidl, uint uFlags, out STRRET pName);
    }
}
