/*
 * Runs one TCP link per remote address, each on its own thread-pool thread, and keeps the live
 * links in a static map keyed by remote IP. A constructor queues the worker, which accepts or
 * dials a peer, releases the constructor through initBlocking and then loops in WaitAny. In the
 * loop, incoming text goes to ShareManager.Response, the answer is queued, and queued strings are
 * written out. Other threads add outgoing data with SendData and end a link by setting
 * closeSocket. That makes the loop send disconnect requests for each recorded NetworkId entry and
 * then dispose the link.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using RallaLix.Model.utils;
using RallaLix.Model;

namespace LeafShareManager.p2p.Share {
    public class UserConnection {
        /// <summary>
        /// Error codes passed to ShareManager.OnError: 2 when a newly accepted link replaces one
        /// from the same address, 1 when a link fails or its reply timer runs out.
        /// </summary>
        private const int DUPLICATE_SOCKET_CONN = 2;
        private const int ERROR_SOCKET_CONN = 1;
        /// <summary>
        /// Interval of the one-shot reply timer that starts when a CONNECT is sent.
        /// </summary>
        private const int TIMEOUT = 20000; // ms

        public const int PORT_NUMBER = 6887;

        /// <summary>
        /// Read buffer size in bytes; a longer message arrives over several reads, which ReadStream
        /// joins.
        /// </summary>
        private const int COUNT_BYTE_READ = 256;

        // local
        private static ShareManager manager = null; // keep actions

        private TcpClientExt client;
        private string host = string.Empty;
        /// <summary>
        /// Each link keeps one stateful decoder, so a multi-byte UTF-8 character split across two
        /// reads is completed on the next read.
        /// </summary>
        private Decoder decoder = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Dispose sets this so that errors caused by the teardown itself, or a timer firing late,
        /// are not reported to the manager.
        /// </summary>
        private bool IsOffError = false;
        private bool isConnBroken = false;
        /// <summary>
        /// Accepted links start with no value until the ProtocolVersion setter supplies one; the
        /// setter keeps only the first value it gets.
        /// </summary>
        private Nullable<int> protocolVersion = null;

        /// <summary>
        /// Outgoing strings, guarded by the queue's SyncRoot. SetData and SetCloseData fill it, and
        /// SendStream drains it on the link's own thread.
        /// </summary>
        private Queue notifyList = new Queue();
        /// <summary>
        /// Live links keyed by remote IP text; each address has at most one entry, because
        /// Hashtable.Add rejects a second key.
        /// </summary>
        private static Hashtable connectMap = new Hashtable();

        /// <summary>
        /// Grows by one on each SendData call, duplicates included; on close, every entry gets a
        /// disconnect request.
        /// </summary>
        public List<string> NetworkId = new List<string>();
        private System.Timers.Timer timeout = new System.Timers.Timer();

        /// <summary>
        /// The worker thread sets this once it has a client or has given up, which releases the
        /// waiting constructor.
        /// </summary>
        private ManualResetEvent initBlocking = new ManualResetEvent(false);

        /// <summary>
        /// Manual-reset flag that stays set once raised; the code tests it with a zero wait, as a
        /// poll that ends the loop.
        /// </summary>
        private ManualResetEvent closeSocket = new ManualResetEvent(false);
        /// <summary>
        /// Cleared at the start of each loop pass and set at its end and on exit, so WaitOne can
        /// wait for one pass to finish.
        /// </summary>
        private ManualResetEvent resetCall = new ManualResetEvent(false);

        private UserConnection() {
            closeSocket.Reset();
            timeout.AutoReset = false;
            timeout.Interval = TIMEOUT;
            timeout.Elapsed += new ElapsedEventHandler( timeout_Elapsed );
        }

        /// <summary>
        /// Blocks until AcceptConnection has accepted a peer or failed, and throws SocketException
        /// when that leaves no connected client.
        /// </summary>
        private UserConnection(TcpListener server):this() {
            Configuration.ToConsole( "Accept, UserConnection.UserConnection, In" );
            try {
                initBlocking.Reset();
                ThreadPool.QueueUserWorkItem( new WaitCallback( this.AcceptConnection ), server );
                initBlocking.WaitOne();
                if ( client == null || !client.Connected )
                    throw new SocketException();
            } finally {
                Configuration.ToConsole( "Accept, UserConnection.UserConnection, Out" );
            }
        } // UserConnection

        /// <summary>
        /// Works like the accepting constructor, except that the worker dials hostName on
        /// PORT_NUMBER.
        /// </summary>
        private UserConnection(string hostName, int protocolVersion):this() {
            Configuration.ToConsole( "Init, UserConnection.UserConnection, In" );
            this.protocolVersion = protocolVersion;
            try {
                initBlocking.Reset();
                ThreadPool.QueueUserWorkItem( new WaitCallback( this.InitializeConnection ), hostName );
                initBlocking.WaitOne();
                if ( client == null || !client.Connected )
                    throw new SocketException();
            } finally {
                Configuration.ToConsole( "Init, UserConnection.UserConnection, Out" );
            }
        } // UserConnection

        /// <summary>
        /// Must run before any link starts. Each link calls the manager stored here, and those
        /// calls throw while it is null.
        /// </summary>
        public static void Initilize(ShareManager Manager) {
            manager = Manager;
        } // Initilize

        /// <summary>
        /// Blocks until a peer connects. If the address is already in the map, the old link is told
        /// to close and is removed before the new one is added; the old link's own cleanup leaves
        /// the new entry alone. Every failure, a failed accept included, is swallowed.
        /// </summary>
        public static void InitilizeConnection(TcpListener server) {
            try {
                UserConnection userConn = new UserConnection( server );
                if ( ContainsConnection( userConn.client.RemoteAddress ) ) {
                    manager.OnError( userConn.client.RemoteAddress, new List<string>(), DUPLICATE_SOCKET_CONN );
                    GetUserConnection( userConn.client.RemoteAddress ).closeSocket.Set();
                    RemoveConnection( userConn.client.RemoteAddress );
                }
                AddNewConnection( userConn );
            } catch {}
        } // InitilizeConnection

        /// <summary>
        /// Throws ArgumentNullException for a null or empty hostName and SocketException when no
        /// link could be made.
        /// </summary>
        public static void InitilizeConnection(string hostName, int protocolVersion) {
            if ( hostName == null || hostName == string.Empty )
                throw new ArgumentNullException( "IpAddress" );

            UserConnection userConn = new UserConnection( hostName, protocolVersion );

            try {
                AddNewConnection( userConn );
            } catch ( ArgumentException ) {
                // The address has a link already: the new one is closed, not left running.
                userConn.closeSocket.Set();
                throw;
            }
        } // InitilizeConnection

        private void AcceptConnection(object state) {
            Configuration.ToConsole( "UserConnection.AcceptConnection, In" );
            if ( state != null && state is TcpListener ) {
                TcpListener listener = (TcpListener)state;
                // AcceptSocket blocks until a peer connects, so the constructor waits that long. A
                // failed accept releases it with no client.
                try {
                    // On success this call does not return until the link ends, because
                    // InitializeConnection runs the whole loop on this thread.
                    InitializeConnection( new TcpClientExt( listener.AcceptSocket() ) );
                } catch ( Exception e ) {
                    Configuration.ToConsole( "UserConnection.AcceptConnection, Exception: {0}", e.Message );
                    initBlocking.Set();
                }
            }
            Configuration.ToConsole( "UserConnection.AcceptConnection, Out" );
        } // AcceptConnection

        private void InitializeConnection(object state) {
            Configuration.ToConsole( "UserConnection.InitializeConnection, In" );
            try {
                if ( state != null && state is TcpClientExt ) {
                    client = (TcpClientExt)state;
                } else if ( state != null && state is string ) {
                    // Retries once after a one-second pause. If both tries fail, client stays null
                    // and the constructor throws.
                    try {
                        client = new TcpClientExt( (string)state, PORT_NUMBER );
                    } catch ( Exception ) {
                        Thread.Sleep( 1000 );
                        try {
                            client = new TcpClientExt( (string)state, PORT_NUMBER );
                        } catch ( Exception ) {
                            return;
                        }
                    }
                } else {
                    return;
                }

            } finally {
                // Releases the constructor whether or not a client was obtained, before the loop
                // starts.
                initBlocking.Set();
                Configuration.ToConsole( "UserConnection.InitializeConnection, Out" );
            }

            initBlocking.Set();
            // The loop runs on this pool thread for the life of the link.
            WaitAny();
        } // InitializeConnection

        /// <summary>
        /// Drops empty strings and anything given after closeSocket is set. Errors are swallowed,
        /// so callers never see them.
        /// </summary>
        private void SetData(string Data) {
            Configuration.ToConsole( "UserConnection.SetData, In" );
            try {
                Monitor.Enter( notifyList.SyncRoot );
                if ( !StringUtils.IsEmpty( Data ) && !closeSocket.WaitOne( 0, true ) )
                    notifyList.Enqueue( Data );

                Configuration.ToConsole( "UserConnection.SetData, Out" );
            } catch {
            } finally {
                Monitor.PulseAll( notifyList.SyncRoot );
                Monitor.Exit( notifyList.SyncRoot );
            }
        } // SetData

        /// <summary>
        /// Replaces anything still queued with one disconnect request per NetworkId entry. If
        /// ProtocolVersion has no value, its getter throws, and the catch leaves the queue holding
        /// whatever was added so far.
        /// </summary>
        private void SetCloseData() {
            Monitor.Enter( notifyList.SyncRoot );
            try {
                notifyList.Clear();
                foreach ( string current in NetworkId ) {
                    notifyList.Enqueue( manager.GetRequestDisconnect( current, ProtocolVersion ) );
                }
            } catch {
            } finally {
                Monitor.PulseAll( notifyList.SyncRoot );
                Monitor.Exit( notifyList.SyncRoot );
            }

        } // SetCloseData

        /// <summary>
        /// Each pass ends the loop when the client is gone, sends disconnect requests and ends it
        /// when closing, and otherwise reads, answers and sends. An exception is reported as error
        /// 1 unless Dispose already ran, and it marks the link broken. Either way the finally
        /// removes the map entry only if it still points to this object, so a replacement under the
        /// same address survives; then it disposes the link.
        /// </summary>
        private void WaitAny() {
            try {
                Configuration.ToConsole( "UserConnection.WaitAny, In" );

                while ( true ) {
                    resetCall.Reset();

                    if ( client == null || !client.IsConnected ) {
                        break;
                    } else if ( closeSocket.WaitOne( 0, true ) ) {
                        SetCloseData();
                        SendStream();
                        break;
                    } else {
                        ReadStream();
                        SendStream();
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // THREAD_SLEEP_10 comes from settings and sets the pace of the loop.
                    Thread.Sleep( RallaLix.Model.Properties.Settings.Default.THREAD_SLEEP_10 );
                    IsConnBroken = false;
                    resetCall.Set();
                }
            } catch ( Exception e ) {
                Configuration.ToConsole( "UserConnection.WaitAny, Exception: {0}", e.Message );
                Configuration.ToConsole( "UserConnection.WaitAny, Stacktrace: {0}", e.StackTrace );
                if ( !IsOffError ) {
                    manager.OnError( this.client.RemoteAddress, NetworkId, ERROR_SOCKET_CONN );
                }
                IsConnBroken = true;
            } finally {
                resetCall.Set();
                if ( GetUserConnection( host ) == this )
                    RemoveConnection( host );

                this.Close();

                Configuration.ToConsole( "UserConnection.WaitAny, Out" );
            }
        } // WaitAny

        /// <summary>
        /// Drains the queue under its lock, writing each string as UTF-8 and flushing it at once.
        /// The writer is not disposed, because disposing it would close the shared network stream.
        /// Sending stops early if the link drops or closing begins, and any later items stay
        /// queued.
        /// </summary>
        private void SendStream() {
            Monitor.Enter( notifyList.SyncRoot );
            try {
                while ( notifyList.Count > 0 ) {
                    string outdata = (string)notifyList.Dequeue();

                    // If the item is a CONNECT command, the reply timer starts before the write.
                    StartTimer( outdata );

                    StreamWriter sr = new StreamWriter( client.GetStream() );
                    sr.Write( outdata );
                    sr.Flush();

                    Configuration.ToConsole( "UserConnection.SendStream, data: {0}", outdata );
                    if ( client == null || !client.IsConnected || closeSocket.WaitOne( 0, true ) )
                        return;
                }
            } finally {
                Monitor.PulseAll( notifyList.SyncRoot );
                Monitor.Exit( notifyList.SyncRoot );
            }
        } // SendStream

        /// <summary>
        /// Reads until no more bytes are pending and decodes them as UTF-8. One call can therefore
        /// join several messages or split one.
        /// </summary>
        private void ReadStream() {
            bool flag = false;
            string indata = string.Empty;

            byte[] buffer = new byte[COUNT_BYTE_READ];

            while ( client.GetStream().DataAvailable ) {
                if ( client == null || !client.IsConnected || closeSocket.WaitOne( 0, true ) )
                    return;

                flag = true;
                int countbyte = client.GetStream().Read( buffer, 0, buffer.Length );
                char[] chars = new char[COUNT_BYTE_READ];
                indata += new string( chars, 0, decoder.GetChars( buffer, 0, countbyte, chars, 0 ) );
            }

            // Received text stops the timer if it is one of the reply commands, then goes to the
            // manager; its answer is queued for the next SendStream.
            if ( !StringUtils.IsEmpty( indata ) && flag ) {
                Configuration.ToConsole( "UserConnection.ReadStream, data: {0}", indata );
                StopTimer( indata );
                SetData( GetResponseString( indata ) );
            } else if ( StringUtils.IsEmpty( indata ) && flag ) {
                throw new SocketException();
            }
        } // ReadStream

        /// <summary>
        /// If the manager fails, the reply is empty and SetData drops it, so one bad request does
        /// not end the link.
        /// </summary>
        private string GetResponseString(string request) {
            try {
                return manager.Response( request, this );
            } catch (Exception e) {
                Configuration.ToConsole(string.Format("UserConnection.GetResponseString Exception: {0}", e.Message));
                return string.Empty;
            }
        }

        private void Close() {
            try {
                Configuration.ToConsole( "UserConnection.Close, In" );
                Dispose();
            } catch ( Exception e ) {
                Configuration.ToConsole( "UserConnection.Close, Exception: {0}", e.Message );
            } finally {
                Configuration.ToConsole( "UserConnection.Close, Out" );
            }
        } // Close

        #region ReadWriteAccess AccessMaps

        /// <summary>
        /// Locked on this object. It is cleared after each clean pass and set when the loop ends on
        /// an exception.
        /// </summary>
        public bool IsConnBroken {
            get {
                try {
                    Monitor.Enter( this );
                    return isConnBroken;
                } finally {
                    Monitor.PulseAll( this );
                    Monitor.Exit( this );
                }
            }
            set {
                try {
                    Monitor.Enter( this );
                    isConnBroken = value;
                } finally {
                    Monitor.PulseAll( this );
                    Monitor.Exit( this );
                }
            }
        } // IsConnBroken

        /// <summary>
        /// Returns true only if a loop pass finishes within timeout milliseconds and the link is
        /// not marked broken. After the loop exits, resetCall stays set, so the call returns at
        /// once and the result follows IsConnBroken.
        /// </summary>
        public bool WaitOne(int timeout) {
            return resetCall.WaitOne( timeout, true ) && !IsConnBroken;
        }

        /// <summary>
        /// The getter throws InvalidOperationException while no version has been set.
        /// </summary>
        public int ProtocolVersion {
            set {
                if ( !protocolVersion.HasValue )
                    protocolVersion = value;
            }
            get {
                return (int)protocolVersion;
            }
        } // ProtocolVersion

        /// <summary>
        /// Keys the link by its remote IP. Throws ArgumentException if that address is already
        /// mapped, and throws if RemoteAddress cannot be read.
        /// </summary>
        private static void AddNewConnection(UserConnection conn) {
            try {
                Monitor.Enter( connectMap.SyncRoot );
                conn.host = conn.client.RemoteAddress;
                connectMap.Add( conn.host, conn );
            } finally {
                Monitor.PulseAll( connectMap.SyncRoot );
                Monitor.Exit( connectMap.SyncRoot );
            }
        } // AddNewConnection

        private static void RemoveConnection(string host) {
            try {
                Monitor.Enter( connectMap.SyncRoot );
                connectMap.Remove( host );
            } finally {
                Monitor.PulseAll( connectMap.SyncRoot );
                Monitor.Exit( connectMap.SyncRoot );
            }
        } // RemoveConnection

        private static bool ContainsConnection(string host) {
            try {
                Monitor.Enter( connectMap.SyncRoot );
                return connectMap.ContainsKey( host );
            } finally {
                Monitor.PulseAll( connectMap.SyncRoot );
                Monitor.Exit( connectMap.SyncRoot );
            }
        } // ContainsConnection

        private static UserConnection GetUserConnection(string host) {
            try {
                Monitor.Enter( connectMap.SyncRoot );
                return (UserConnection)connectMap[host];
            } finally {
                Monitor.PulseAll( connectMap.SyncRoot );
                Monitor.Exit( connectMap.SyncRoot );
            }
        } // GetUserConnection

        #endregion

        /// <summary>
        /// Signals the worker, which then sends disconnect requests and disposes the link; this
        /// method removes the entry at once.
        /// </summary>
        public static void Close(string hostname) {
            // Looked up once: a link that drops leaves the map from its own thread.
            UserConnection conn = GetUserConnection( hostname );
            if ( conn != null ) {
                conn.closeSocket.Set();
                RemoveConnection( hostname );
            }
        } // Close

        /// <summary>
        /// Iterates a copy, because workers remove their own entries in the meantime. Links are
        /// handled one after another: each is signalled, given up to THREAD_SLEEP_100 milliseconds
        /// to finish a pass, and then disposed from this thread.
        /// </summary>
        public static void CloseAll() {
            foreach ( DictionaryEntry element in new Hashtable( connectMap ) ) {
                ((UserConnection)element.Value).closeSocket.Set();
                ((UserConnection)element.Value).WaitOne(RallaLix.Model.Properties.Settings.Default.THREAD_SLEEP_100);
                ((UserConnection)element.Value).Close();
            }
            connectMap.Clear();
        } // CloseAll

        /// <summary>
        /// Returns false only when no link exists for hostname. Otherwise netId is recorded even if
        /// SetData dropped the data as empty or late.
        /// </summary>
        public static bool SendData(string hostname, string netId, string Data) {
            UserConnection conn = GetUserConnection( hostname );
            if ( conn != null ) {
                conn.SetData(Data);
                conn.NetworkId.Add(netId);
            } else {
                return false;
            }
            return true;
        } // SendData

        public static UserConnection GetConnection(string hostname) {
            return GetUserConnection( hostname );
        }

        #region Timer

        /// <summary>
        /// IsOffError is set first, so failures caused by closing are not reported. Exceptions from
        /// the client, including a null client, are swallowed.
        /// </summary>
        private void Dispose() {
            IsOffError = true;
            notifyList.Clear();
            try {
                client.Dispose();
            } catch {}
            timeout.Close();
        }

        /// <summary>
        /// Only an outgoing CONNECT, as ShareManager.CommandEquals matches it, starts the timer.
        /// </summary>
        void StartTimer(string incomedata) {
            if ( manager.CommandEquals( "CONNECT", incomedata ) ) {
                timeout.Start();
                Configuration.ToConsole( "UserConnection.StartTimer." );
            }
        } // StartTimer

        /// <summary>
        /// Any of the three replies stops the timer; if none arrives within TIMEOUT,
        /// timeout_Elapsed reports an error.
        /// </summary>
        void StopTimer(string incomedata) {
            if ( manager.CommandEquals( "CONNECTED", incomedata ) ||
                 manager.CommandEquals( "DISCONNECTEDONCONNECT", incomedata ) ||
                 manager.CommandEquals( "DISCONNECT", incomedata ) ) {

                timeout.Stop();
                Configuration.ToConsole( "UserConnection.StopTimer." );
            }
        } // StopTimer

        /// <summary>
        /// Runs on a timer thread, not the link's thread, and only reports the error; the link
        /// stays open.
        /// </summary>
        void timeout_Elapsed(object sender, ElapsedEventArgs e) {
            if ( !IsOffError ) {
                Configuration.ToConsole( "UserConnection.TimeOut occured, time is {0}", DateTime.Now.ToString() );
                manager.OnError( client.RemoteAddress, NetworkId, ERROR_SOCKET_CONN );
            }
        } // timeout_Elapsed

#endregion
    } // UserConnection
} // namespace LeafShareManager.p2p.Share
