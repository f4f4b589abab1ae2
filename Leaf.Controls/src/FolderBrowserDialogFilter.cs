/*
 * Filters the items a shell folder-browse dialog lists, using the roots and directory lists that
 * an IBrowserDialogFilter supplies. The shell calls GetEnumFlags to learn that only folders are
 * enumerated, then calls ShouldShow for each item. ShouldShow turns the item's parsing name into a
 * DirectoryInfo, falling back to its editing name, and hides the item by returning 1 (S_FALSE) or
 * shows it by returning 0 (S_OK). The filter reference is held until Dispose or the finalizer
 * clears it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Leaf;
using Leaf.Controls;
using Leaf.Controls.Utils;
using RallaLix.Model.utils;

namespace Leaf.Controls
{
    [ComVisible(true), Guid("3766C955-DA6F-4fbc-AD36-311E342EF180")]
    public class FolderBrowserDialogFilter : IFolderFilter, IDisposable
    {

        private IBrowserDialogFilter filter;
        // Constructor
        public FolderBrowserDialogFilter() { }
        /// <summary>
        /// ShouldShow reads Root, InvalidDirectories and NonSelectableDirectories from this filter,
        /// so the parameterless constructor leaves an instance whose ShouldShow call fails and is
        /// caught, which shows every item.
        /// </summary>
        public FolderBrowserDialogFilter(IBrowserDialogFilter filter) { this.filter = filter; }
        ~FolderBrowserDialogFilter() { Dispose(); }

        // Methods
        public int ShouldShow(object psf, IntPtr pidlFolder, IntPtr pidlItem)
        {
            IShellFolder ppshellFolder = (IShellFolder)psf;
            // and get the settings
            STRRET pName;
            // The parsing name is normally a full file-system path, which DirectoryInfo can use.
            ppshellFolder.GetDisplayNameOf(pidlItem, (uint)SHGNO.SHGDN_FORPARSING, out pName);

            STRRET pStrRet;
            // The editing name is the fallback when the parsing name is not a usable path.
            ppshellFolder.GetDisplayNameOf(pidlItem, (uint)SHGNO.SHGDN_FOREDITING, out pStrRet);

            String strName = String.Empty;
            String strNDisplayName = String.Empty;
            Win32API.StrRetToBSTR(ref pName, IntPtr.Zero, out strName);
            Win32API.StrRetToBSTR(ref pStrRet, IntPtr.Zero, out strNDisplayName);

            DirectoryInfo di = null;
            try
            {
                // DirectoryInfo throws for a parsing name that is not a valid path, for example
                // the name of a virtual shell item.
                di = new DirectoryInfo(strName);
            }
            catch
            {
                // For such an item, strName is cut down to its first GuidPattern match, so that
                // InvalidDirectories can list it by that value.
                if (!string.IsNullOrEmpty(strName))
                {
                    MatchCollection mc = Configuration.GuidPattern.Matches(strName);
                    if (mc.Count > 0)
                        strName = mc[0].Value;
                }
                di = new DirectoryInfo(strNDisplayName);
            }
            try
            {
                // Hides the item when its full path differs from a non-empty Root, when it exists
                // but is not a directory, when it is hidden and not listed as non-selectable, or
                // when InvalidDirectories lists its full path or strName. Attributes of -1 means
                // the path does not exist, so those attribute checks are skipped.
                if ((di.FullName != filter.Root && !string.IsNullOrEmpty(filter.Root)) || (di.Attributes != (FileAttributes)(-1)
                    && ((di.Attributes & FileAttributes.Directory) != FileAttributes.Directory ||
                    ((di.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden && !filter.NonSelectableDirectories.Contains(di.FullName))))
                    || filter.InvalidDirectories.Contains(di.FullName) || filter.InvalidDirectories.Contains(strName))
                    return 1;
            }
            catch(Exception ex)
            {
                // Any failure while checking is logged and the item falls through to being shown.
                Configuration.ToConsole("FolderBrowserDialogFilter.ShouldShow, Exception={0}", ex.Message);
            }
            return 0;
        }


        public int GetEnumFlags(object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags)
        {
            // Asks the shell to enumerate folders only, so plain files never reach ShouldShow.
            pgrfFlags = (uint)SHCONTF.SHCONTF_FOLDERS;
            return (int)HResult.S_OK;
        }


        // Methods
        public void Dispose()
        {
            // Only drops the filter reference, so calling it again from the finalizer after an
            // explicit Dispose does no harm.
            filter = null;
        }

    }
}
