/*
 * Collects a description of every display monitor through user32. EnumDisplayMonitors calls
 * MonitorEnum once per monitor, each call fills a MonitorInfo through GetMonitorInfo and appends
 * it, and the list is then sorted by right edge. MonitorInfo is laid out sequentially to match the
 * native structure, and its size field must be set before GetMonitorInfo is called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Leaf.Controls.Utils
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MonitorInfo
    {
        private const uint MONITORINFOF_PRIMARY = 0x00000001;
        public uint size;
        public Rect monitor;
        public Rect work;
        public uint flags;
        /// <summary>
        /// True only when flags equals the primary flag exactly.
        /// </summary>
        public bool IsPrimary
        {
            get
            {
                if (flags == MONITORINFOF_PRIMARY)
                    return true;
                else
                    return false;
            }
        }
    }

    sealed class MonitorComparer : IComparer<MonitorInfo>
    {
        /// <summary>
        /// Sorts ascending by right edge. A monitor whose right edge is further left comes first.
        /// </summary>
        public int Compare(MonitorInfo x, MonitorInfo y)
        {
            return x.monitor.right - y.monitor.right;
        }
    }

    public class MonitorsInfo : IDisposable
    {
        protected delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);
        [DllImport("user32.dll")]
        static extern bool GetMonitorInfo(IntPtr hmon, ref MonitorInfo mi);

        protected List<MonitorInfo> monitors;

        public MonitorsInfo()
        {
            monitors = new List<MonitorInfo>();

            UpdateInfo();
        }
        ~MonitorsInfo()
        {
            Dispose();
        }
        /// <summary>
        /// An entry is appended even when GetMonitorInfo fails. Returning that failure as false
        /// stops the enumeration early.
        /// </summary>
        protected bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData)
        {
            MonitorInfo mi = new MonitorInfo();
            mi.size = (uint)Marshal.SizeOf(mi);
            bool success = GetMonitorInfo(hMonitor, ref mi);

            monitors.Add(mi);

            return success;
        }
        /// <summary>
        /// The list is not cleared first, so each call appends another full set of entries before
        /// sorting.
        /// </summary>
        public void UpdateInfo()
        {
            MonitorEnumDelegate enumerator = new MonitorEnumDelegate(MonitorEnum);
            bool result = EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, enumerator, IntPtr.Zero);

            monitors.Sort(new MonitorComparer());
        }

        /// <summary>
        /// left becomes the sum of all monitors' left edges and top the largest top edge, starting
        /// from 0. right and bottom stay 0.
        /// </summary>
        public Rect CalculateUnitedDesktop()
        {
            Rect unitedDesktop = new Rect();
            foreach (MonitorInfo mi in monitors)
            {
                MonitorInfo m = mi;
                unitedDesktop.left += m.monitor.left;
                unitedDesktop.top = Math.Max( unitedDesktop.top, m.monitor.top);
            }
            return unitedDesktop;
        }

        public List<MonitorInfo> Infos
        {
            get { return monitors; }
        }

        public void Dispose()
        {
            monitors.Clear();
        }
    }
}
