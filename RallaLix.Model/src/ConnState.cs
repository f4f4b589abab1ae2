/*
 * Connection states numbered 0 to 4; each upper-case name is an alias for one of them.
 */
namespace RallaLix.Model
{
    public enum ConnState
    {
        LoggedOut = 0, Disconnected = 1, Connected = 2, Pending = 3, NotANetworkMember = 4,
        NOTLOGGEDIN = LoggedOut, DISCONNECTED = Disconnected, CONNECTED = Connected, CONNECTING = Pending,
        UNKNOWN = NotANetworkMember
    }
}
