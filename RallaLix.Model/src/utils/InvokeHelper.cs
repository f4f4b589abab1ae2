using System.Windows.Forms;

namespace RallaLix.Model.utils
{
    public delegate object DalvaViaMethodInvoker();

    public static class InvokeHelper
    {
        /// <summary>
        /// Runs method on the control's UI thread, waits for it and returns its result.
        /// </summary>
        public static object Invoke(Control control, DalvaViaMethodInvoker method)
        {
            if (control.InvokeRequired)
                return control.Invoke(method);
            return method();
        }
    }
}
