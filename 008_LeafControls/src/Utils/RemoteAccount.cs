using System.Xml.Serialization;


namespace Leaf.Controls.Utils
{
    /// <summary>
    /// None is 0, the default for an unset field.
    /// </summary>
    public enum LogInError
    {
        None,
        Login,
        Connect,
        UserIdOrPswd,
        ForwardPort
    }

    /// <summary>
    /// Stored as edges, not location and size, so width is right minus left.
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
        Page_Plug_In
    }

}
