/*
 * A TabControl that drops Ctrl+Tab key-down events before the base TabControl handles them.
 */
using System.Windows.Forms;

namespace RallaLix.Model.utils.UI
{
    public class TabControlExt : TabControl
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Control == true && e.KeyCode == Keys.Tab)
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
