using System.Drawing;
using System.Windows.Forms;

namespace Leaf.Controls.NotifyFrame
{
    /// <summary>
    /// Row of notify buttons, left to right; the bar widens by each button added.
    /// </summary>
    public class NotifyItemButtonBar : UserControl
    {
        public void AddButton(NotifyButton btn)
        {
            btn.Location = new Point(Width, 0);
            Controls.Add(btn);
            Width += btn.Width;
        }
    }
}
