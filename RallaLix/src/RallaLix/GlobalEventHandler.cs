/*
 * Watches every message the application pumps, before any control gets it. Left-button down, move
 * and up become the static DragStart, Drag and DragStop events, and character messages become
 * KeyPressed. A per-instance flag tracks whether a drag is in progress, and handlers can cancel it
 * through the event arguments. Messages are never consumed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RallaLix
{
    public class GlobalEventHandler : IMessageFilter
    {


        /// <summary>
        /// True from a left-button press until release, mouse leave or a cancelling handler;
        /// mouse-move messages raise Drag only while it is set.
        /// </summary>
        private Boolean isdraged;

        public delegate void MouseEventHandlerExt<T>(object sender, T args);

        public static event MouseEventHandlerExt<RallaLix.Model.utils.MouseEventArgsExt> Drag;

        public static event MouseEventHandlerExt<RallaLix.Model.utils.MouseEventArgsExt> DragStart;

        public static event MouseEventHandlerExt<RallaLix.Model.utils.MouseEventArgsExt> DragStop;

        public static event KeyPressEventHandler KeyPressed;


        public Boolean PreFilterMessage(ref Message m)
        {
            if (m.Msg == 0x201) // WM_LBUTTONDOWN
            {
                Point l_mousePosition = Control.MousePosition;
                this.isdraged = true;
                if (DragStart != null)
                {
                    // Coordinates come from Control.MousePosition in screen space, not from the
                    // message parameters; the button is None and the sender null. With no
                    // DragStart handler the drag stays active.
                    RallaLix.Model.utils.MouseEventArgsExt args = new RallaLix.Model.utils.MouseEventArgsExt(MouseButtons.None, 0,
                        l_mousePosition.X, l_mousePosition.Y, 0);
                    DragStart(null, args);
                    this.isdraged = !args.Cancel;
                }
            }
            else if (m.Msg == 0x202) // WM_LBUTTONUP
            {
                Point l_mousePosition = Control.MousePosition;
                if (DragStop != null)
                {
                    RallaLix.Model.utils.MouseEventArgsExt args = new RallaLix.Model.utils.MouseEventArgsExt(MouseButtons.None, 0,
                            l_mousePosition.X, l_mousePosition.Y, 0);
                    DragStop(null, args);
                }
                // DragStop is raised on every release, even if no drag was active or it had been
                // cancelled.
                this.isdraged = false;
            }
            else if (this.isdraged && m.Msg == 0x200) // WM_MOUSEMOVE
            {
                Point l_mousePosition = Control.MousePosition;
                if (Drag != null)
                {
                    RallaLix.Model.utils.MouseEventArgsExt args = new RallaLix.Model.utils.MouseEventArgsExt(MouseButtons.None, 0,
                        l_mousePosition.X, l_mousePosition.Y, 0);
                    Drag(null, args);
                    this.isdraged = !args.Cancel;
                }
            }
            else if (this.isdraged && m.Msg == 0x02A3) // WM_MOUSELEAVE
            {
                this.isdraged = false;
            }
            else if (m.Msg == 0x0102) // WM_CHAR
            {
                if (KeyPressed != null)
                    KeyPressed(null, new KeyPressEventArgs((char)(int)m.WParam));
            }

            // Returning false lets each message go on to its normal dispatch.
            return false;
        }

    }
}
