using System;


namespace p2pclient {


    // UDP.cs

    #region Public Types

    /// <summary>
    /// Defines a method that can be called when a packet is received (an incoming packet).
    /// </summary>
    /// <param name="pbuf">Points to a block of memory containing the received data.</param>
    /// <param name="nbytes">Number of bytes in the received data block.</param>
    /// <param name="peerName">The "name" of the peer.</param>
    public delegate void IncomingPacketProc(IntPtr pbuf, int nbytes, string peerName);

    /// <summary>
    /// Defines a method that can be called after a packet is sent (outgoing).
    /// </summary>
    /// <param name="pbuf">Points to a block of memory containing the transmitted data.</param>
    /// <param name="nbytes">Number of bytes in the transmitted data block.</param>
    /// <param name="peerName">The "name" of the peer.</param>
    public delegate void OutgoingPacketProc(IntPtr pbuf, int nbytes, string peerName);

    /// <summary>
    /// Plain value type: copies made by assignment or by passing it as an argument are independent,
    /// and a default instance has id zero and a null str, so check for null before reading the key.
    /// </summary>
    public struct P2PLicense {
        public int id;
        public string str;
    }

    #endregion Public Types

}
