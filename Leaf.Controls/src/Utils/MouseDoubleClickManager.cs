/*
 * Tells a single click from a double click by delay. Setting DoubleClick to false starts a timer
 * of the system double-click time, and setting it to true stops that timer. If the timer runs out,
 * its Tick stops it and then raises the Click subscribers, so a double click reported in time
 * cancels the pending single click.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Leaf.Controls.Utils
{
    public class MouseDoubleClickManager : IDisposable
    {
        protected Timer timer;
        protected bool doubleclick;

        public MouseDoubleClickManager(IContainer container)
        {
            timer = new System.Windows.Forms.Timer(container);
            timer.Interval = SystemInformation.DoubleClickTime;
            timer.Tick += new System.EventHandler(timer_Tick);
        }
        protected void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
        }
        public bool DoubleClick
        {
            get { return doubleclick; }
            set
            {
                doubleclick = value;
                if (doubleclick)
                    timer.Stop();
                else
                    timer.Start();
            }
        }
        /// <summary>
        /// Click handlers are attached straight to the timer's Tick, after the constructor's own
        /// stop handler, so the timer is already stopped when they run.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                timer.Tick += value;
            }
            remove
            {
                timer.Tick -= value;
            }        
        }

        #region IDisposable Members

        public void Dispose()
        {
            timer.Dispose();
        }

        #endregion
    }
}
