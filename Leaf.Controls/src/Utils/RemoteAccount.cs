using System.Xml.Serialization;


namespace Leaf.Controls.Utils
{
    /// <summary>
    /// Several names are aliases for the same value. AuthError and IncorrectData equal
    /// UserIdOrPswd, WrongPortLink equals ForwardPort, and WrongSettings equals Connect.
    /// </summary>
    public enum LogInError
    {
        None,
        Login,
        Connect,
        UserIdOrPswd,
        ForwardPort,
        TextBoxIncorrect,
        AuthError = UserIdOrPswd,
        IncorrectData = UserIdOrPswd,
        WrongPortLink = ForwardPort,
        WrongSettings = Connect
    }

    /// <summary>
    /// Plain edge coordinates in the order left, top, right, bottom.
    /// </summary>
    public struct Rect
    {
        public int left, top, right, bottom;
    }

    public enum TabFocus
    {
        Page_Apps_Sett,
        Page_Accs_Sett,
        Page_Conn_Sett,
        Page_Plug_In,
        FWSetts,
        /// <summary>
        /// AppSett and General share a value with Page_Apps_Sett, and ConnSetts and Network with
        /// Page_Conn_Sett.
        /// </summary>
        AppSett = Page_Apps_Sett,
        General = Page_Apps_Sett,
        ConnSetts = Page_Conn_Sett,
        Network = Page_Conn_Sett
    }

}
