/*
 * Declares the managed mirrors of native callback tables and of a connection-info record, for
 * exchange with an unmanaged peer-to-peer library through P/Invoke. Each listener or handler
 * struct bundles StdCall delegates for native code to invoke on events, plus a data pointer that
 * every constructor sets to IntPtr.Zero. In callbacks, strings cross as ANSI char pointers
 * (LPStr), while P2PConnInfo carries them as fixed-size inline buffers. Because these structs use
 * default sequential layout, native code reads each field by its position, so reordering or
 * inserting fields breaks the contract.
 */
using System;
using System.Runtime.InteropServices;

namespace p2pclient
{
    public struct P2PListener
    {
        /// <summary>
        /// Parameters map one-to-one onto the fields in declaration order. Callers must keep the
        /// passed delegates referenced for as long as native code may call them, because a
        /// marshalled function pointer does not keep its delegate alive against garbage collection.
        /// </summary>
        public P2PListener(LicenseError licError, NewConnection newConn, CloseConnection beforeCloseConne, CloseConnection closeConn, LostServerConnection lostServConn, 
            RestoreServerConnection restoreServConn, Terminate termnt, Terminated trmntd)
        {
            license_error = licError;
            new_connection = newConn;
            // before_close_connection and close_connection share the CloseConnection signature, so
            // one handler type can serve both stages.
            before_close_connection = beforeCloseConne;
            close_connection = closeConn;
            lost_server_connection = lostServConn;
            restore_server_connection = restoreServConn;
            terminate = termnt;
            terminated = trmntd;
            // Native code receives a null context pointer unless the caller assigns data after
            // construction.
            data = IntPtr.Zero;
        }

        /// <summary>
        /// The calling convention must match the native declaration; a mismatch corrupts the stack
        /// on x86, where StdCall and Cdecl differ.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LicenseError(int errid, [MarshalAs(UnmanagedType.LPStr)]string errstr);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void NewConnection([MarshalAs(UnmanagedType.LPStr)]string peerName, [MarshalAs(UnmanagedType.LPStr)]string conn, int enctype, [MarshalAs(UnmanagedType.LPStr)]string appData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CloseConnection([MarshalAs(UnmanagedType.LPStr)] string peerName, [MarshalAs(UnmanagedType.LPStr)] string conn, int type);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LostServerConnection();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void RestoreServerConnection();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void Terminate(int flag);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void Terminated();

        public LicenseError license_error;
        public NewConnection new_connection;
        public CloseConnection before_close_connection;
        public CloseConnection close_connection;
        public LostServerConnection lost_server_connection;
        public RestoreServerConnection restore_server_connection;
        public Terminate terminate;
        public Terminated terminated;
        public IntPtr data;
    };

    public struct P2PLogListener
    {
        /// <summary>
        /// Only one callback is carried here, so any null delegate leaves the native side with no
        /// log target.
        /// </summary>
        public P2PLogListener(LogMessage msg)
        {
            log_message = msg;
            data = IntPtr.Zero;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LogMessage([MarshalAs(UnmanagedType.LPStr)]string errstr);

        public LogMessage log_message;
        public IntPtr data;
    };

    public struct P2PAdapterListener
    { 
        /// <summary>
        /// Parameter names Opened and Closed shadow the nested delegate type names inside this
        /// constructor, but the assignments still resolve to the parameters.
        /// </summary>
        public P2PAdapterListener(Opened Opened, NetworkDataChanged networkDataChanged, Closed Closed)
        {
            opened = Opened;
            network_data_changed = networkDataChanged;
            closed = Closed;
            data = IntPtr.Zero;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void Opened();

        /// <summary>
        /// The return value is marshalled as a 4-byte Win32 BOOL, so true reaches native code as a
        /// nonzero int rather than a single byte.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.Bool)]      
        public delegate bool NetworkDataChanged([MarshalAs(UnmanagedType.LPStr)]string ip, [MarshalAs(UnmanagedType.LPStr)]string mask, [MarshalAs(UnmanagedType.LPStr)]string gateway, int metric);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void Closed();

        public Opened opened;
        public NetworkDataChanged network_data_changed;
        public Closed closed;
        public IntPtr data;
    }

    public struct P2PConnPgrsHandler
    {
        /// <summary>
        /// Every callback in this table takes the peer name as its first argument, so one handler
        /// set can serve attempts to several peers.
        /// </summary>
        public P2PConnPgrsHandler(NewTry newTry, ProgressMax prgMx, ProgressNext prgNext, ProgressDone prgDone, ProgressError prgError, 
            EncryptionNone encNone, EncryptionError encError, Connected connctd)
        {
            new_try = newTry;
            progress_max = prgMx;
            progress_next = prgNext;
            progress_done = prgDone;
            progress_error = prgError;
            encryption_none = encNone;
            encryption_error = encError;
            connected = connctd;
            data = IntPtr.Zero;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void NewTry([MarshalAs(UnmanagedType.LPStr)]string peer);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressMax([MarshalAs(UnmanagedType.LPStr)]string peer, int max);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressNext([MarshalAs(UnmanagedType.LPStr)]string peer);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressDone([MarshalAs(UnmanagedType.LPStr)]string peer);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressError([MarshalAs(UnmanagedType.LPStr)]string peer, int errclass, int errcode, [MarshalAs(UnmanagedType.LPStr)]string errstr);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void EncryptionNone([MarshalAs(UnmanagedType.LPStr)]string peer);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void EncryptionError([MarshalAs(UnmanagedType.LPStr)]string peer, int errid);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void Connected([MarshalAs(UnmanagedType.LPStr)]string peer, [MarshalAs(UnmanagedType.LPStr)]string peerIp);

        public NewTry new_try;
        public ProgressMax progress_max;
        public ProgressNext progress_next;
        public ProgressDone progress_done;
        public ProgressError progress_error;
        public EncryptionNone encryption_none;
        public EncryptionError encryption_error;
        public Connected connected;
        public IntPtr data;
    };

    public struct P2PConnInfo
    {
        /// <summary>
        /// Every integer field starts at -1 except connectionVersion, which starts at 3; peer
        /// strings start empty and only connectAsName comes from the argument.
        /// </summary>
        public P2PConnInfo(string userName)
        {
            peer = string.Empty;
            peerIp = string.Empty;
            peerHostIp = string.Empty;
            connectionTry = -1;
            connectionProtocol = -1;
            connectionDirection = -1;
            connectionMethod = -1;
            role = -1;
            initiator = -1;
            encryptionType = -1;
            connectAsName = userName;
            connectionVersion = 3;
        }

        /// <summary>
        /// ByValTStr embeds a 255-character buffer inline; with the default ANSI charset that is
        /// 255 bytes, and the marshaller truncates longer strings to 254 characters plus a
        /// terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string peer;
        /// <summary>
        /// A 48-character buffer holds up to 47 characters, enough for a textual IPv6 address of at
        /// most 45.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string peerIp;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string peerHostIp;
        public int connectionTry;
        public int connectionProtocol;
        public int connectionDirection;
        public int connectionMethod;
        public int role;
        public int initiator;
        public int encryptionType;
        /// <summary>
        /// connectAsName obeys the same 254-character truncation as peer, so a long user name is
        /// silently shortened in transit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string connectAsName;
        public int connectionVersion;
    };

}
