/*
 * Extends TcpClient so it can wrap an accepted socket, connect with a receive timeout, and report
 * local and remote addresses as strings. UserConnection creates one for each link and ends it
 * through the Dispose here, which closes the stream and socket and keeps their errors from
 * escaping.
 */
using System.Net.Sockets;
using System.Net;

namespace LeafShareManager.p2p.Share {
    public class TcpClientExt: System.Net.Sockets.TcpClient, System.IDisposable {
        public TcpClientExt() {
        }

        public TcpClientExt(Socket client) {
            Client = client;
        }

        /// <summary>
        /// The receive timeout, in milliseconds, is set before Connect blocks, so it governs later
        /// reads. A failed connect throws out of the constructor.
        /// </summary>
        public TcpClientExt(AddressFamily family, string hostname, int port, int timeout):base(family) { 
            Client.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout );
            Connect( hostname, port );           
        }

        public TcpClientExt(IPEndPoint localEP):base(localEP) { 
        }

        public TcpClientExt(string hostname, int port):base(hostname, port) { 
        }

        private string remoteAddress;

        public string RemoteAddress {
            get {
                // Throws if the socket is not connected, because RemoteEndPoint is then null.
                // Kept once read, as .NET keeps the endpoint after a failure and Mono does not.
                if ( remoteAddress == null )
                    remoteAddress = ((System.Net.IPEndPoint)Client.RemoteEndPoint).Address.ToString();
                string ip = remoteAddress;

                return ip;
            }
        } // RemoteAddress

        /// <summary>
        /// Unlike RemoteAddress, this is read fresh on each call, and it throws when LocalEndPoint
        /// is null.
        /// </summary>
        public string LocalAddress {
            get {
                string ip = ((System.Net.IPEndPoint)Client.LocalEndPoint).Address.ToString();

                return ip;
            }
        } // LocalAddress

        /// <summary>
        /// Returns the local port, not the remote one.
        /// </summary>
        public int Port {
            get {
                return ((IPEndPoint)Client.LocalEndPoint).Port;
            }
        } // Port

        public bool IsConnected {
            get {
                return Client.Connected;
            }
        } // IsConnected

        // Set
        public void SetClient(Socket client) {
            Client = client;
        } // SetClient

        /// <summary>
        /// GetStream throws when the socket is not connected. The empty catch absorbs that and any
        /// close error, and the finally still releases the client through Dispose(true).
        /// </summary>
        public void Dispose() {
            try {
                GetStream().Close();
                Client.Close();
            } catch { } finally {
                Dispose(true);
            }
        } // Dispose

    } // TcpClientExt

} // namespace LeafShareManager.p2p.Share
