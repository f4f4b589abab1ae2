using System;

namespace RallaLix.UI
{
    /// <summary>
    /// Tray icon states, in the order of MainForm's icon container; Error must stay the last.
    /// </summary>
    public enum IconState { Unlogged, Progress, LogedIn, Error }

    /// <summary>
    /// What the tray shows: logged out or logged in; Undefined before the first toggle.
    /// </summary>
    public enum DISPLAY_MODE { Undefined, Unlogged, Logged }

    /// <summary>
    /// The last suspend or resume MainForm acted on: IsChanged while suspended, and when.
    /// </summary>
    public class PowerManager
    {
        private bool isChanged;
        private DateTime changedTime = DateTime.MinValue;

        public bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value; }
        }

        public DateTime ChangedTime
        {
            get { return changedTime; }
            set { changedTime = value; }
        }
    }
}
