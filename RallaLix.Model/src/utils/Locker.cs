using System;
using System.Threading;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// A lock over one long activity. Locking raises OnStart, then OnTick every half second with a
    /// blink flag that alternates; unlocking stops the ticks and raises OnStop. Check blocks while
    /// locked. Whichever thread locks or unlocks, the events run on the thread that made the locker:
    /// the UI thread, whose handlers set the tray icon.
    /// </summary>
    public class Locker
    {
        public delegate void Tick(object state);

        public event Tick OnStart;
        public event Tick OnStop;
        public event Tick OnTick;

        private const int TickInterval = 500;

        private readonly ManualResetEvent unlocked = new ManualResetEvent(true);
        private readonly System.Windows.Forms.Control owner = new System.Windows.Forms.Control();
        private Timer timer;
        private bool isLocked;
        private bool blink;

        public Locker()
        {
            // Its window belongs to this thread, which runs what is posted to it.
            owner.CreateControl();
        }

        public bool IsLocked
        {
            get { return isLocked; }
            set
            {
                lock (unlocked)
                {
                    if (isLocked == value)
                        return;
                    isLocked = value;
                    if (value)
                    {
                        unlocked.Reset();
                        timer = new Timer(state => owner.BeginInvoke(new Action(OnTimer)), null, TickInterval, TickInterval);
                    }
                    else
                    {
                        timer.Dispose();
                        unlocked.Set();
                    }
                }
                Tick handler = value ? OnStart : OnStop;
                if (handler != null)
                    owner.BeginInvoke(handler, new object[] { null });
            }
        }

        public void Check()
        {
            unlocked.WaitOne();
        }

        private void OnTimer()
        {
            Tick handler = OnTick;
            blink = !blink;
            if (isLocked && handler != null)
                handler(blink);
        }
    }
}
