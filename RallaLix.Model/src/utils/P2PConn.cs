namespace RallaLix.Model.utils
{
    /// <summary>
    /// State of the real p2p link to a user. The P2PCONN_STATE_* names and the LeafService names
    /// are aliases: OPEN and ONLINE are RealP2PConn, CLOSED is NoP2PConn, CONNECTING is PENDING.
    /// </summary>
    public enum P2PCONN_STATE
    {
        NoP2PConn = 0,
        RealP2PConn = 1,
        UnknownP2PConn = 2,
        P2PCONN_STATE_PENDING = 3,
        NOTCONNECT = 4,
        P2PCONN_STATE_OPEN = RealP2PConn,
        P2PCONN_STATE_CLOSED = NoP2PConn,
        CONNECTING = P2PCONN_STATE_PENDING,
        ONLINE = RealP2PConn
    }

    /// <summary>
    /// Status of a member's connection as a network shows it. P2PCONN_STATUS_OPEN is a direct
    /// connection (Direct, CONNECTED); P2PCONN_STATUS_CONN is a reachable member with no connection
    /// (NoConn), which MainPanel may open again.
    /// </summary>
    public enum P2PCONN_STATUS
    {
        CONNECTING = 0,
        CONNECTED = 1,
        DISCONNECTED = 2,
        NoConn = 3,
        TurnExe = 4,
        HTTP = 5,
        P2PCONN_STATUS_ERRCONN = 6,
        Direct = CONNECTED,
        P2PCONN_STATUS_OPEN = CONNECTED,
        P2PCONN_STATUS_CONN = NoConn,
        P2PCONN_STATUS_DISCONNECTED = DISCONNECTED
    }

    /// <summary>
    /// Pending task of a member's connection. P2PCONN_TASK_OPEN is CONNECTING, so VirtualP2PConn
    /// counts an open task as a connection attempt.
    /// </summary>
    public enum P2PCONN_TASK
    {
        NONE = 0,
        CONNECTING = 1,
        DIRECTCONNECTION = 2,
        P2PCONN_TASK_CLOSE = 3,
        P2PCONN_TASK_NONE = NONE,
        P2PCONN_TASK_OPEN = CONNECTING
    }

    /// <summary>
    /// P2P_STOP is zero, so a new P2PManager reads as not running.
    /// </summary>
    public enum P2PState
    {
        P2P_STOP,
        P2P_RUN
    }
}
