using System;
using System.Net.NetworkInformation;
using System.Timers;

namespace RallaLix.Model.utils
{
    public delegate void MonitorEvent(object sender, EventArgs args);

    /// <summary>
    /// Network lost/made notices, and a tick while the reconnect timer runs.
    /// </summary>
    public interface IMonitorEvents
    {
        event MonitorEvent ConnectionLost;
        event MonitorEvent ConnectionMade;
        event MonitorEvent Tick;

        bool TimerEnabled { get; }

        void StartTimer();

        void StopTimer();
    }

    /// <summary>
    /// One process-wide monitor over the system's network availability.
    /// </summary>
    public class SensMonitor : IMonitorEvents
    {
        private static SensMonitor instance;
        private readonly Timer timer;

        public event MonitorEvent ConnectionLost;
        public event MonitorEvent ConnectionMade;
        public event MonitorEvent Tick;

        protected SensMonitor(int interval)
        {
            timer = new Timer(interval);
            timer.Elapsed += delegate(object sender, ElapsedEventArgs e) { Raise(Tick, e); };
            NetworkChange.NetworkAvailabilityChanged += delegate(object sender, NetworkAvailabilityEventArgs e)
            {
                Raise(e.IsAvailable ? ConnectionMade : ConnectionLost, e);
            };
        }

        /// <summary>
        /// The first call decides the tick interval (ms).
        /// </summary>
        public static IMonitorEvents GetInstance(int interval)
        {
            if (instance == null)
                instance = new SensMonitor(interval);
            return instance;
        }

        public bool TimerEnabled
        {
            get { return timer.Enabled; }
        }

        public void StartTimer()
        {
            timer.Start();
        }

        public void StopTimer()
        {
            timer.Stop();
        }

        private void Raise(MonitorEvent handler, EventArgs args)
        {
            if (handler != null)
                handler(this, args);
        }
    }
}
