/*
 * Lists the four results a login error form can report, including None.
 */
using System.Windows.Forms;

namespace client.ui.msgwindow
{
    public enum LoginErrorFormResults { NewUser, LogInProblem, TryAgain, None };
}
