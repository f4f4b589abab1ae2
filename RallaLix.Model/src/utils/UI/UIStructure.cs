using System;
using System.Windows.Forms;

namespace RallaLix.Model.utils.UI
{
    public delegate object TaskDelegate(object state);
    public delegate void ResultDelegate(object result);
    public delegate void SafetyWindowClosedDelegate<U>(U args);

    /// <summary>
    /// NONE is last (6), so a kind inserted earlier shifts its value.
    /// </summary>
    public enum TypeIcon
    {
        LOGINERROR,
        ERROR,
        P2PERROR,
        WARNING,
        MESSAGE,
        QUESTION,
        NONE,
        Exit,
        Reboot,
        Running,
        LeavingNetwork,
        Error = ERROR,
        Stop = ERROR,
        Warning = WARNING,
        Exclamation = WARNING,
        Alert = WARNING,
        Message = MESSAGE,
        Information = MESSAGE,
        INFO = MESSAGE,
        Question = QUESTION
    }

    public interface IBaseWindow
    {
        /// <summary>
        /// With no extra arguments, Date is an empty array, not null.
        /// </summary>
        IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Date);
        event EventHandler SafetyWindowEvent;

    }

    public interface IDialogResultExt
    {
        DialogResult DialogResult { get; set; }
    }
}
