/*
 * Opens a new window of type T for each call and returns its dialog result, either on the caller's
 * thread or through delegate BeginInvoke on another thread. The async path returns an empty
 * DialogResultExt at once, then raises SafetyWindowClosed with the window's real result from the
 * callback thread. Events raised by every created window are relayed to SafetyWindowEvent
 * subscribers.
 */
using System;
using System.Windows.Forms;

namespace RallaLix.Model.utils.UI
{
    public class SafetyWindowShower<T> : IDisposable where T : Form, IBaseWindow, new()
    {

        protected delegate IDialogResultExt ShowDelegate(IWin32Window oWner, TypeIcon iCon, params object[] data);

        protected ShowDelegate show;

        public SafetyWindowShower()
        {
            // Binding Run to a delegate is what lets the async overload queue it with BeginInvoke.
            show = new ShowDelegate(this.Run);
        }

        public IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params Object[] Data)
        {
            return this.Show(false, oWner, iCon, Data);
        }

        public IDialogResultExt Show(bool async, IWin32Window oWner, TypeIcon iCon, params Object[] data)
        {
            IDialogResultExt r = null;
            if (!async)
            {
                return Run(oWner, iCon, data);
            }
            // The delegate itself is passed as AsyncState so Ready can call EndInvoke on the same
            // instance that started the call.
            show.BeginInvoke(oWner, iCon, data, new AsyncCallback(Ready), show);
            // This empty result is only a placeholder; callers get the real one through
            // SafetyWindowClosed.
            r = new DialogResultExt<object>();
            return r;
        }

        protected IDialogResultExt Run(IWin32Window oWner, TypeIcon iCon, params Object[] data)
        {
            // Each call builds a fresh window and hooks its event into the relay before showing
            // it.
            T t = new T();
            ((IBaseWindow)t).SafetyWindowEvent += childe_WindowEvent;
            return ((IBaseWindow)t).Show(oWner, iCon, data);
        }

        protected void Ready(IAsyncResult ar)
        {
            try
            {
                ShowDelegate d = (ShowDelegate)ar.AsyncState;
                // EndInvoke rethrows any exception from Run; both catch blocks return quietly, so
                // then no closed event is raised.
                IDialogResultExt r = d.EndInvoke(ar);
                this.ShowResult(r);
            }
            catch (System.Threading.ThreadAbortException)
            {
                return;
            }
            catch
            {
                return;
            }
        }

        protected void ShowResult(IDialogResultExt result)
        {
            // With no subscribers the result is dropped.
            if (this.cm != null)
            {
                SafetyWindowClosedEvenArgs<T> e = new SafetyWindowClosedEvenArgs<T>(this, result);
                cm(e);
            }
        }

        public void Dispose()
        {
        }

        private SafetyWindowClosedDelegate<SafetyWindowClosedEvenArgs<T>> cm;

        public event SafetyWindowClosedDelegate<SafetyWindowClosedEvenArgs<T>> SafetyWindowClosed
        {
            add
            {
                lock (this)
                {
                    this.cm += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.cm -= value;
                }
            }
        }

        private EventHandler cn;

        public event EventHandler SafetyWindowEvent
        {
            add
            {
                lock (this)
                {
                    this.cn += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.cn -= value;
                }
            }
        }

        protected void childe_WindowEvent(Object sender, EventArgs e)
        {
            // The window is passed on as sender, not this shower.
            if (cn != null)
            {
                cn(sender, e);
            }
        }
    }

    public class SafetyWindowClosedEvenArgs<T> : EventArgs where T : Form, IBaseWindow, new()
    {
        public SafetyWindowShower<T> Sender;
        public IDialogResultExt State;

        public SafetyWindowClosedEvenArgs(SafetyWindowShower<T> Sender, IDialogResultExt State)
        {
            this.Sender = Sender;
            this.State = State;
        }
    }
}
