/*
 * Describes a folder browser filter: its root, whether that root is shown, and directories that
 * are excluded or cannot be selected.
 */
using System.Collections.Generic;

namespace Leaf.Controls.Utils
{
    public interface IBrowserDialogFilter
    {
        List<string> InvalidDirectories { get; }
        List<string> NonSelectableDirectories { get; }

        bool ShowRootFolder { get; set; }
        string Root { get; }
    }
}
