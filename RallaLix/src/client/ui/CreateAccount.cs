/*
 * Declares the registration outcome states and the two registration pages, entry and register.
 */
using System.Windows.Forms;
using System.Resources;

namespace client.ui
{
    public enum RegState { None, Complete, ServerError, ConnectError };
    public enum RegistrationPage : uint { Entry, Register };
}
