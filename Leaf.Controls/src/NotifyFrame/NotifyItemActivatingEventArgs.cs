/*
 * Mouse event data for item activation, with a Cancel flag that handlers set to skip the activated
 * look.
 */
using System.Windows.Forms;

namespace Leaf.Controls.NotifyFrame
{
 public class NotifyItemActivatingEventArgs : MouseEventArgs
 {
  public bool Cancel;

  public NotifyItemActivatingEventArgs(MouseButtons mButton, int clicks, int x, int y, int delta) : base(mButton, clicks, x, y, delta)
  {
  }

  public NotifyItemActivatingEventArgs(MouseEventArgs args) : base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
  {
  }
 }
}
