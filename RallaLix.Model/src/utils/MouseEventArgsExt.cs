using System.Windows.Forms;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Mouse event whose handler can set Cancel to stop what follows it (a drag).
    /// </summary>
    public class MouseEventArgsExt : MouseEventArgs
    {
        public bool Cancel;

        public MouseEventArgsExt(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
        }
    }
}
