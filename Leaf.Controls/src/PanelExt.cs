/*
 * Extends a panel so outside code can forward mouse-wheel events and scroll a vertical position
 * into view through a temporary one-pixel child control.
 */
using System.Windows.Forms;

namespace Leaf.Controls
{
	/// <summary>
	/// Summary description for PanelExt.
	/// </summary>
	public class PanelExt : Panel
	{
        public void DoMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }
		public void ScrollToView(int pos)
		{
			using(Control movetoView = new Control())
			{
				movetoView.Parent = this;
				movetoView.Height = 1;
				movetoView.Top = pos;
				ScrollControlIntoView(movetoView);
			}

        }
	}
}
