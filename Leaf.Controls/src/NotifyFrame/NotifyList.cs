using System.Windows.Forms;

namespace Leaf.Controls.NotifyFrame
{
    /// <summary>
    /// Single-column table that holds the notification items of a NotifyListFrame.
    /// </summary>
    public class NotifyList : TableLayoutPanel
    {
    }
}
