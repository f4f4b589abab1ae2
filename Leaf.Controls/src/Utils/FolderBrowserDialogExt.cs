/*
 * Shows the shell's SHBrowseForFolder dialog as a CommonDialog, with extra control over which
 * folders are listed and which can be chosen. The dialog implements IBrowserDialogFilter itself,
 * so its Root, InvalidDirectories and NonSelectableDirectories drive a FolderBrowserDialogFilter.
 * RunDialog resolves the root folder, fills a BROWSEINFO and passes the callback. The callback
 * preselects SelectedPath, enables or disables OK as the selection moves, and installs the filter
 * when the shell hands over its IUnknown. After the dialog closes, the chosen item is turned into
 * a path, and every shell and HGlobal allocation is freed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Leaf;
using Leaf.Controls;
using RallaLix.Model.utils;

namespace Leaf.Controls.Utils
{
    public sealed class FolderBrowserDialogExt : CommonDialog, IBrowserDialogFilter
    {
        /// <summary>
        /// Browse-dialog messages: BFFM_ENABLEOK and BFFM_SETSELECTION are sent to the dialog,
        /// while BFFM_INITIALIZED, BFFM_SELCHANGED and BFFM_IUNKNOWN arrive in the callback.
        /// </summary>
        public const Int32 BFFM_ENABLEOK = 1125;
        public const Int32 BFFM_INITIALIZED = 1;
        public const Int32 BFFM_SELCHANGED = 2;
        public const Int32 BFFM_SETSELECTION = 1127;
        public const Int32 BFFM_IUNKNOWN = 5;

        /// <summary>
        /// Holds the delegate in a field for the whole native call, so the garbage collector cannot
        /// collect it while the shell can still call it.
        /// </summary>
        private BrowseCallbackProc callback;
        private String descriptionText;
        private CSIDL rootFolder;
        private String selectedPath;
        private List<string> invalidDirectories = new List<string>();
        /// <summary>
        /// Folders in this list can be browsed but not chosen: the callback disables OK for them,
        /// and the filter still shows them when they are hidden.
        /// </summary>
        private List<string> nonSelectableDirectories = new List<string>();
        private Boolean selectedPathNeedsCheck;
        private Boolean showNewFolderButton;
        /// <summary>
        /// Re-exposes the base event but hides it from the designer and IntelliSense. Handlers are
        /// forwarded to CommonDialog unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new event EventHandler HelpRequest
        {
            add
            {
                base.HelpRequest += value;
            }
            remove
            {
                base.HelpRequest -= value;
            }
        }

        private Boolean showRootFolder = true;

        public FolderBrowserDialogExt()
        {
            Reset();
        }

        private Int32 FolderBrowserDialog_BrowseCallbackProc(IntPtr hwnd, Int32 msg, IntPtr lParam, IntPtr lpData)
        {
            switch (msg)
            {
                case BFFM_INITIALIZED:
                    // wParam 1 tells the shell that lParam is a path string rather than an item ID
                    // list.
                    if (this.selectedPath.Length != 0)
                    {
                        Win32API.SendMessage(new HandleRef(null, hwnd), BFFM_SETSELECTION, 1, this.selectedPath);
                    }
                    break;

                case BFFM_SELCHANGED:
                    IntPtr pathIDInner = lParam;
                    if (pathIDInner != IntPtr.Zero)
                    {
                        IntPtr psz = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                        // Returns false for virtual items with no file-system path, which disables
                        // OK for them.
                        Boolean somethingCanBeSelected = Win32API.SHGetPathFromIDList(pathIDInner, psz);
                        // The path is copied into a managed string before the buffer is freed.
                        String currentFolder = Marshal.PtrToStringAuto(psz);
                        Marshal.FreeHGlobal(psz);
                        if (this.nonSelectableDirectories.Contains(currentFolder))
                            somethingCanBeSelected = false;
                        Win32API.SendMessage(new HandleRef(null, hwnd), BFFM_ENABLEOK, 0, somethingCanBeSelected ? 1 : 0);
                    }
                    break;

                case BFFM_IUNKNOWN:
                    // Returns early when the message carries no object, so only a real pointer is
                    // queried.
                    if (lParam == IntPtr.Zero)
                        return 0;

                    // as there is now an error 0x8002801D in newer OSes
                    // we'll use the not 'by MSDN documented' way via queryService
                    IntPtr serviceProvider;
                    // Gets the folder-filter site from the dialog's object, so the filter can be
                    // attached.
                    Marshal.QueryInterface(lParam, ref ShellGUIDs.IID_IFolderFilterSite, out serviceProvider);

                    Object siteObj = Marshal.GetTypedObjectForIUnknown(serviceProvider, typeof(IFolderFilterSite));
                    IFolderFilterSite filterSite = (IFolderFilterSite)siteObj;
                    // The filter reads this dialog's lists and Root on each ShouldShow call, so
                    // entries added before ShowDialog take effect.
                    filterSite.SetFilter(new FolderBrowserDialogFilter(this));
                    break;
            }
            return 0;
        }

        private static IMalloc GetSHMalloc()
        {
            // SHGetMalloc writes into element 0 of the one-slot array, which is how the shell
            // allocator comes back.
            IMalloc[] ppMalloc = new IMalloc[1];
            Win32API.SHGetMalloc(ppMalloc);
            return ppMalloc[0];
        }

        /// <summary>
        /// Resets only the root, description, path, check flag and new-folder setting.
        /// InvalidDirectories, NonSelectableDirectories and ShowRootFolder keep their values.
        /// </summary>
        public override void Reset()
        {
            this.rootFolder = CSIDL.CSIDL_DESKTOP;
            this.descriptionText = String.Empty;
            this.selectedPath = String.Empty;
            this.selectedPathNeedsCheck = false;
            this.showNewFolderButton = true;
        }

        protected override Boolean RunDialog(IntPtr hWndOwner)
        {
            IntPtr rootFolderPath = IntPtr.Zero;
            Boolean flag = false;

            // If the chosen special folder yields no item ID list, the desktop (CSIDL value 0) is
            // tried before giving up.
            Win32API.SHGetSpecialFolderLocation(hWndOwner, (Int32)this.rootFolder, ref rootFolderPath);
            if (rootFolderPath == IntPtr.Zero)
            {
                Win32API.SHGetSpecialFolderLocation(hWndOwner, 0, ref rootFolderPath);
                if (rootFolderPath == IntPtr.Zero)
                    throw new InvalidOperationException("FolderBrowserDialogNoRootFolder");
            }

            BrowseFlags flag3 = BrowseFlags.BIF_NEWDIALOGSTYLE;
            if (!this.showNewFolderButton)
                flag3 |= BrowseFlags.BIF_NONEWFOLDERBUTTON;

            // The shell dialog needs an STA thread. The check runs only when cross-thread call
            // checking is on.
            if (Control.CheckForIllegalCrossThreadCalls && (Application.OleRequired() != System.Threading.ApartmentState.STA))
                throw new System.Threading.ThreadStateException("ThreadMustBeSTA");

            IntPtr pidlPtr = IntPtr.Zero;
            IntPtr bufferPtr = IntPtr.Zero;
            IntPtr pathPtr = IntPtr.Zero;
            try
            {
                BROWSEINFO bi = new BROWSEINFO();
                // Both buffers hold 260 characters (MAX_PATH) in the platform character size,
                // which is what the shell writes into.
                bufferPtr = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                pathPtr = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                this.callback = new BrowseCallbackProc(this.FolderBrowserDialog_BrowseCallbackProc);

                bi.pidlRoot = rootFolderPath;
                bi.hwndOwner = hWndOwner;
                bi.pszDisplayName = bufferPtr;
                bi.lpszTitle = this.descriptionText;
                bi.ulFlags = (Int32)flag3;
                bi.lpfn = this.callback;
                bi.lParam = IntPtr.Zero;
                bi.iImage = 0;

                // and invoke the dialog
                pidlPtr = Win32API.SHBrowseForFolder(bi);
                // A null item ID list means the user cancelled, so selectedPath is left as it was
                // and false is returned.
                if (pidlPtr != IntPtr.Zero)
                {
                    Win32API.SHGetPathFromIDList(pidlPtr, pathPtr);
                    // Marks the path as coming from the dialog, so SelectedPath demands
                    // path-discovery permission before returning it.
                    this.selectedPathNeedsCheck = true;
                    this.selectedPath = Marshal.PtrToStringAuto(pathPtr);
                    flag = true;
                }
            }
            finally
            {
                // The root and selected ID lists come from the shell, so they are freed with its
                // IMalloc. The two buffers are HGlobal and are freed with FreeHGlobal.
                IMalloc sHMalloc = GetSHMalloc();
                sHMalloc.Free(rootFolderPath);
                if (pidlPtr != IntPtr.Zero)
                    sHMalloc.Free(pidlPtr);

                if (pathPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(pathPtr);

                if (bufferPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(bufferPtr);

                // Cleared only after SHBrowseForFolder has returned, when the shell no longer
                // calls back.
                callback = null;
            }
            return flag;
        }

        [Browsable(true), DefaultValue(""), Localizable(true)]
        public String Description
        {
            get
            {
                return this.descriptionText;
            }
            set
            {
                // Null becomes an empty string, so descriptionText is never null.
                this.descriptionText = value == null ? String.Empty : value;
            }
        }

        public CSIDL RootFolder
        {
            get
            {
                return this.rootFolder;
            }
            set
            {
                this.rootFolder = value;
            }
        }

        public String SelectedPath
        {
            get
            {
                if ((this.selectedPath != null) && (this.selectedPath.Length != 0) && this.selectedPathNeedsCheck)
                {
                    // Demand throws a SecurityException when the caller lacks path-discovery
                    // rights to the path.
                    new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.PathDiscovery, this.selectedPath).Demand();
                }


                return this.selectedPath;
            }
            set
            {
                // A path set in code is preselected on BFFM_INITIALIZED and skips the permission
                // demand.
                this.selectedPath = value == null ? String.Empty : value;
                this.selectedPathNeedsCheck = false;
            }
        }

        [Localizable(false), DefaultValue(true), Browsable(true)]
        public Boolean ShowNewFolderButton
        {
            get
            {
                return this.showNewFolderButton;
            }
            set
            {
                this.showNewFolderButton = value;
            }
        }

        public List<string> InvalidDirectories
        {
            // The list itself is returned, so callers add to it directly. The filter matches
            // entries against full paths or the GUID taken from a virtual item's name.
            get { return invalidDirectories; }
        }
        public List<string> NonSelectableDirectories
        {
            get
            {
                return nonSelectableDirectories;
            }
        }
        public bool ShowRootFolder
        {
            get { return showRootFolder; }
            set { showRootFolder = value; }
        }
        /// <summary>
        /// Computed from RootFolder on every read. ShouldShow compares each item's full path
        /// against it.
        /// </summary>
        public string Root { get { return Configuration.GetSpecialFolderPath(this.rootFolder); } }
    }
}
