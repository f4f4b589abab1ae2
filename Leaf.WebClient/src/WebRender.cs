using System;
using System.Windows.Forms;

namespace Leaf.WebClient
{
    /// <summary>
    /// WebBrowser that reports the page closing itself (window.close()), which the browser
    /// signals to its parent as WM_PARENTNOTIFY with WM_DESTROY.
    /// </summary>
    public class WebRender : WebBrowser
    {
        private const int WM_DESTROY = 0x0002;
        private const int WM_PARENTNOTIFY = 0x0210;

        public event ClosingEventHandler Closing;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PARENTNOTIFY && (m.WParam.ToInt64() & 0xFFFF) == WM_DESTROY && Closing != null)
            {
                Closing(this, EventArgs.Empty);
            }
            base.WndProc(ref m);
        }
    }
}
