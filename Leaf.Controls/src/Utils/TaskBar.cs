/*
 * Locates the Windows taskbar and infers which screen edge it is docked to. The constructor runs
 * Initialize. Initialize finds the tray window, copies its screen rectangle into an APPBARDATA and
 * sets uEdge from that rectangle and the monitor list. After that, the struct is only read,
 * through Data and the Get methods. Dispose releases the MonitorsInfo instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Leaf.Controls.Utils
{
    public class TaskBar : IDisposable
    {
        public enum ABMsg : int
        {
            ABM_NEW = 0,
            ABM_REMOVE,
            ABM_QUERYPOS,
            ABM_SETPOS,
            ABM_GETSTATE,
            ABM_GETTASKBARPOS,
            ABM_ACTIVATE,
            ABM_GETAUTOHIDEBAR,
            ABM_SETAUTOHIDEBAR,
            ABM_WINDOWPOSCHANGED,
            ABM_SETSTATE
        }

        public enum ABEdge : int
        {
            ABE_LEFT = 0,
            ABE_TOP,
            ABE_RIGHT,
            ABE_BOTTOM
        }

        public enum TaskBarEdge : int
        {
            Left = 0,
            Top,
            Right,
            Bottom
        }

        /// <summary>
        /// With implicit values AutoHide is 1, AlwaysTop is 2 and HideButTop is 3, which equals
        /// AutoHide | AlwaysTop.
        /// </summary>
        [Flags]
        public enum TaskBarState
        {
            None = 0,
            AutoHide,
            AlwaysTop,
            HideButTop
        }

        public enum ABState : int
        {
            ABS_MANUAL = 0,
            ABS_AUTOHIDE,
            ABS_ALWAYSONTOP,
            ABS_AUTOHIDEANDONTOP,
        }

        /// <summary>
        /// Sequential layout so the struct can be marshalled as the Win32 APPBARDATA. cbSize is
        /// filled from Marshal.SizeOf in Initialize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            public Int32 cbSize;
            public IntPtr hWnd;
            public Int32 uCallbackMessage;
            public ABEdge uEdge;
            public RallaLix.Model.utils.RECT rc;
            public IntPtr lParam;
        }

        #region DLLImport

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(ABMsg dwMessage, [In, Out] ref APPBARDATA pData);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        #endregion DLLImport
               
        #region Functions

        /// <summary>
        /// The monitor list is queried by GetMonitor. absoluteX holds the left offset of the
        /// monitor that contains the taskbar and starts at 0.
        /// </summary>
        protected MonitorsInfo mInfos;
        protected APPBARDATA appBar;
        protected int absoluteX;

        public TaskBar()
        {
            Initialize();
        }

        ~TaskBar()
        {
            Dispose();
        }

        /// <summary>
        ///     Gets the TaskBar Location
        /// </summary>
        /// <returns>Point</returns>
        public Point GetTaskBarLocation()
        {
           return new Point(appBar.rc.left, appBar.rc.top);
        }

        /// <summary>
        ///     Gets the TaskBar size
        /// </summary>
        /// <returns>System.Drawing.Size</returns>
        public Size GetTaskBarSize()
        {
            return new Size(appBar.rc.right - appBar.rc.left, appBar.rc.bottom - appBar.rc.top);
        }

        /// <summary>
        ///     Gets the edge that the task bar is fixed too
        /// </summary>
        /// <returns></returns>
        public TaskBarEdge GetTaskBarEdge()
        {
            // This cast works because ABEdge and TaskBarEdge list their edges in the same order, 0
            // to 3.
            return (TaskBarEdge)appBar.uEdge;
        }

        /// <summary>
        /// Returns a copy of the struct, not a reference to it.
        /// </summary>
        public APPBARDATA Data
        {
            get
            {
                return this.appBar;
            }
        }

        protected void InitTaskBarData()
        {
            // Fills rc with the tray window's screen bounds. CalculateDirection depends on this,
            // so the order of these two calls must stay.
            RallaLix.Model.utils.Win32API.GetWindowRect(appBar.hWnd, ref appBar.rc);
            CalculateDirection();
        }

        protected void CalculateDirection()
        {
            // If no monitor is found, uEdge keeps its default value 0, which is ABE_LEFT.
            MonitorInfo? monitor = GetMonitor();

            if(monitor.HasValue)
            {
                // Checks go in this order on a 1920x1080 monitor. rc (0,1040,1920,1080) has top >
                // 0, giving bottom. rc (1860,0,1920,1080) has left 1860 > 0, giving right. rc
                // (0,0,60,1080) has its bottom equal to the monitor's, giving left. rc
                // (0,0,1920,40) falls through to top.
                if(appBar.rc.top > 0)
                {
                    appBar.uEdge = ABEdge.ABE_BOTTOM;
                }
                else if(appBar.rc.left - absoluteX > 0)
                {
                    appBar.uEdge = ABEdge.ABE_RIGHT;
                }
                else if(appBar.rc.left - absoluteX == 0 && appBar.rc.top == 0 && monitor.Value.monitor.bottom == appBar.rc.bottom)
                {
                    appBar.uEdge = ABEdge.ABE_LEFT;
                    
                }
                else
                {
                    appBar.uEdge = ABEdge.ABE_TOP;
                }
            }

        }

        protected MonitorInfo? GetMonitor()
        {
            MonitorInfo monitor;
            // Returns the first monitor in list order whose right edge lies past the taskbar's
            // left edge.
            foreach(MonitorInfo info in mInfos.Infos)
            {
                monitor = info;
                if(monitor.monitor.right > appBar.rc.left)
                {
                    // Adds to absoluteX rather than assigning, so the offset is correct only for
                    // the single call that the constructor makes.
                    absoluteX += monitor.monitor.left;
                    return monitor;
                }
            }
            return null;
        }

        protected void Initialize()
        {
            mInfos = new MonitorsInfo();

            this.appBar = new APPBARDATA();
            // Finds the tray window by its class name; the handle is used in InitTaskBarData.
            appBar.hWnd = FindWindow("Shell_TrayWnd", "");
            //APPBARDATA size
            appBar.cbSize = Marshal.SizeOf(appBar);
            // Must run after hWnd and mInfos are set, because it reads both.
            this.InitTaskBarData();
         }

        #endregion Functions


        #region IDisposable Members

        public void Dispose()
        {
            this.mInfos.Dispose();
        }
        #endregion
    }
}
