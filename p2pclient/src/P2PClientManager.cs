/*
 * Wraps the native peer-to-peer library lnp2pnative.dll behind one shared manager object, and
 * forwards each call through P/Invoke. Callers get the object from GetInstance, call Init, may
 * register a log listener and set parameters, and then call Start. Every connection, route and IP
 * method returns -1, an empty string or nothing until a Start succeeds, and Init, Destroy and Stop
 * clear that state again. Callback structures are copied into unmanaged blocks whose addresses the
 * native side keeps, so those addresses are held in fields: the licence and listener blocks are
 * freed by Stop or Dispose, and the log block only by Dispose. Per-connection blocks live only for
 * the duration of one open call, and the send and receive calls go straight to native code with no
 * started check.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace p2pclient
{
    /// <summary>
    /// The constructor is private, so GetInstance is the only way to get the shared instance. The
    /// finalizer and callers both run the same Dispose cleanup.
    /// </summary>
    public class P2PClientManager : IDisposable
    {
        /// <summary>
        /// True only between a Start whose native result was zero or more and the next Init,
        /// Destroy or Stop. Connection, route and IP methods read it first and give -1, an empty
        /// string or nothing while it is false.
        /// </summary>
        protected bool isp2pStarted;
        /// <summary>
        /// The single instance, created lazily by GetInstance and never replaced or set back to
        /// null by the code here.
        /// </summary>
        static P2PClientManager manager;
        /// <summary>
        /// Every import targets lnp2pnative.dll. With no CharSet given, string arguments are
        /// marshaled as ANSI null-terminated copies, and most entry points here declare the stdcall
        /// convention.
        /// </summary>
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "init_p2p_native")]
        static extern int init_p2p();
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "init_log_p2p_native")]
        static extern void init_log_p2p(IntPtr p2pLogListener);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "destroy_p2p_native")]
        static extern void destroy_p2p();
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "set_param_strn_p2p_native")]
        static extern void set_param_strn_p2p(string name, string val);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "set_param_intn_p2p_native")]
        static extern void set_param_intn_p2p(string name, int val);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "cleanup_param_all_p2p_native")]
        static extern void cleanup_param_all_p2p();
        /// <summary>
        /// The MarshalAs(LPStr) attributes spell out the same ANSI string marshaling that the other
        /// imports get by default.
        /// </summary>
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "start_p2p_alstnr_native")]
        static extern int start_p2p_alstnr([MarshalAs(UnmanagedType.LPStr)]string name, [MarshalAs(UnmanagedType.LPStr)]string passwd, IntPtr p2pListener, IntPtr p2pAdapterListener);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "start_p2p_alstnr_lkey_native")]
        static extern int start_p2p_alstnr_lkey(string name, string passwd, IntPtr p2pLicense, IntPtr p2pListener, IntPtr p2pAdapterListener);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "stop_p2p_native")]
        static extern void stop_p2p();
        /// <summary>
        /// The StringBuilder is marshaled as a writable character buffer that the native side fills
        /// in place. No buffer length is passed, so the capacity the caller reserves (48 in both
        /// GetIp methods) is the only room available.
        /// </summary>
        [DllImport("lnp2pnative.dll", EntryPoint = "get_ip_p2p_native")]
        static extern int get_ip_p2p(StringBuilder ip);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "set_p2pparam_strn_p2p_native")]
        static extern void set_p2pparam_strn_p2p(string name, string val);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "set_p2pparam_intn_p2p_native")]
        static extern void set_p2pparam_intn_p2p(string name, int val);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_p2pconn_native")]
        static extern int open_p2pconn(string peer_name, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_mtype_p2pconn_native")]
        static extern int open_mtype_p2pconn(string peer_name, int mtype, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_enc_p2pconn_native")]
        static extern int open_enc_p2pconn(string peer_name, int enctype, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_enc_mtype_p2pconn_native")]
        static extern int open_enc_mtype_p2pconn(string peer_name, int enctype, int mtype, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_adata_p2pconn_native")]
        static extern int open_adata_p2pconn(string peer_name, string adata, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_adata_mtype_p2pconn_native")]
        static extern int open_adata_mtype_p2pconn(string peer_name, string adata, int mtype, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_enc_adata_p2pconn_native")]
        static extern int open_enc_adata_p2pconn(string peer_name, int enctype, string adata, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_enc_adata_mtype_p2pconn_native")]
        static extern int open_enc_adata_mtype_p2pconn(string peer_name, int enctype, string adata, int mtype, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "open_named_p2pconn_native")]
        static extern int open_named_p2pconn(string peer_name, string nconn, IntPtr p2pConnPgrsHndlr, IntPtr p2pConnInfo);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "reject_named_p2pconn_native")]
        static extern int reject_named_p2pconn(string peer_name, string nconn, string str);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "close_p2pconn_native")]
        static extern int close_p2pconn(string peer_name);
        [DllImport("lnp2pnative.dll", EntryPoint = "get_ip_p2pconn_native")]
        static extern int get_ip_p2pconn(string peer_name, StringBuilder ip);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "apply_route_rules_p2p_native")]
        static extern void apply_route_rules_p2p(bool rrules);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "add_route_rule_p2p_native")]
        static extern int add_route_rule_p2p(string src, int src_port, string dst, int dst_port, int protocol, int direction, string peer_name);
        /// <summary>
        /// Each delegate passed here becomes an unmanaged function pointer, and that pointer is
        /// only valid while the delegate object lives. packetProcs is how the managed side keeps
        /// these delegates alive.
        /// </summary>
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "add_route_rule_inproc_p2p_native")]
        static extern int add_route_rule_inproc_p2p(string src, int src_port, string dst, int dst_port, int protocol, int direction, string peer_name, IncomingPacketProc inpktproc);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "add_route_rule_inoutproc_p2p_native")]
        static extern int add_route_rule_inoutproc_p2p(string src, int src_port, string dst, int dst_port, int protocol, int direction, string peer_name, IncomingPacketProc inpktproc, OutgoingPacketProc outpktproc);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "del_route_rule_p2p_native")]
        static extern int del_route_rule_p2p(string src, int src_port, string dst, int dst_port, int protocol, int direction, string peer_name);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "send_p2ppkt_native")]
        static extern void send_p2ppkt(byte[] data, int length);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "send_peer_p2ppkt_native")]
        static extern void send_peer_p2ppkt(string peer_name, byte[] data, int length);
        [DllImport("lnp2pnative.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "recv_p2ppkt_native")]
        static extern void recv_p2ppkt(string peer_name, byte[] data, int length);
        /// <summary>
        /// These constants are handed to native calls as ordinary int and string arguments. The
        /// class itself forwards them unchanged and does not read them.
        /// </summary>
        public static int ROUTER_OUTDIRECTION = 0;
        public static int ROUTER_INDIRECTION = 1;
        public static string ROUTER_PEER_IP = "ppip";
        /// <summary>
        /// 6, 17 and 1 are the standard IP protocol numbers for TCP, UDP and ICMP, the same values
        /// an IP header carries.
        /// </summary>
        public static int PROTOCOL_TCP = 6;			/* such as www */
        public static int PROTOCOL_UDP = 17;			/* such as voice */
        public static int PROTOCOL_ICMP = 1;			/* such as tracert*/
        public static int CONNECTION_DIRECTION_FORWARD = 0;
        public static int CONNECTION_DIRECTION_REVERSE = 1;
        public static int CONNECTION_METHOD_TCP = 0;
        public static int CONNECTION_METHOD_UDP = 1;
        public static int CONNECTION_METHOD_TCP_LAN = 2;
        public static int CONNECTION_METHOD_TCP_TTL_FW = 3;
        public static int CONNECTION_METHOD_UDP_RELAY = 4;
        public static int CONNECTION_METHOD_TCP_RELAY = 5;
        public static int CONNECTION_ROLE_CLIENT = 0;
        public static int CONNECTION_ROLE_SERVER = 1;
        public static int CONNECTION_INITIATOR_NO = 0;
        public static int CONNECTION_INITIATOR_YES = 1;
        /// <summary>
        /// Parameter names are plain strings, passed unchanged as the name argument of SetParam or
        /// SetP2PParam. The native side decides what each one means.
        /// </summary>
        public static string PARAM_DEBUG = "debug";
        public static string PARAM_BASEDIR = "base_dir";
        public static string PARAM_SERVER_HOST = "server_host";
        public static string PARAM_PEER_HOST = "peer_host";
        public static string PARAM_PEER_PORT = "peer_port";
        public static string PARAM_EVENT_HOST = "event_host";
        public static string PARAM_EVENT_PORT = "event_port";
        public static int DEBUG_MESG = 0;
        public static int DEBUG_INFO = 1;
        public static int DEBUG_WARN = 2;
        public static int DEBUG_FAIL = 3;
        public static int DEBUG_NONE = 4;
        public static string PARAM_PROXY_TYPE = "proxy_type";
        public static int PROXY_TYPE_SOCK4 = 1;
        public static int PROXY_TYPE_SOCK5 = 2;
        public static int PROXY_TYPE_HTTP = 3;
        public static string PARAM_PROXY_HOST = "proxy_host";
        public static string PARAM_PROXY_PORT = "proxy_port";
        public static string PARAM_PROXY_USER = "proxy_user";
        public static string PARAM_PROXY_PASSWORD = "proxy_password";
        public static string P2PPARAM_ENCRYPTION = "encryption";
        public static string P2PPARAM_ENCRYPTION_TYPE = "encryption_type";
        public static int ENCRYPTION_TYPE_NONE = 0;
        public static int ENCRYPTION_TYPE_DES_OLD = 1;
        public static int ENCRYPTION_TYPE_AES_OLD = 2;
        public static int ENCRYPTION_TYPE_AES = 3;
        public static int ENCRYPTION_TYPE_DES = 4;
        public static string P2PPARAM_RESCAN_DEVS = "rescan_devices";
        public static string P2PPARAM_FIREWALL = "firewall";
        public static string P2PPARAM_ARP_SET = "arp_set";
        public static string P2PPARAM_REUSE_CONNECTION_METHOD = "reuse_connection_method";
        public static string P2PPARAM_FW_NAME = "firewall_name";
        public static string P2PPARAM_FW_MODEL = "firewall_model";
        public static string P2PPARAM_FW_NUM = "num_firewalls";
        public static string P2PPARAM_FWD_PORT = "forward_port";
        public static string P2PPARAM_CONNECTION_REVERSE = "connection_reverse";
        public static string P2PPARAM_NUM_CONNECTION_TRIES = "num_connection_tries";
        public static string P2PPARAM_CONNECTION_CHECK_DATA = "connection_check_data";
        public static string P2PPARAM_CONNECTION_DATA_NUM = "connection_data_num";
        public static string P2PPARAM_CONNECTION_METHOD_TYPE = "connection_method_type";
        public static int TERMINATE_STOP = 0;
        public static int TERMINATE_LOGGED_IN = 1;
        public static string FIREWALL_ACTIONTEC = "ACTIONTEC";
        public static int DEFAULT_MTYPE_P2PCONN = 0;
        public static int TCP_MTYPE_P2PCONN = 1;
        public static int UDP_MTYPE_P2PCONN = 2;
        /// <summary>
        /// Addresses of the unmanaged copies of the licence and callback structures, where
        /// IntPtr.Zero means no block is held. The native side keeps these addresses after Start or
        /// InitP2PLog returns, so each block is freed only by the release methods below, which
        /// reset the field to zero.
        /// </summary>
        protected IntPtr addrP2PLogListener = IntPtr.Zero;
        protected IntPtr addrP2PLicense = IntPtr.Zero;
        protected IntPtr addrP2PListener = IntPtr.Zero;
        protected IntPtr addrP2PAdapterListener = IntPtr.Zero;
        /// <summary>
        /// The packet callbacks given to route rules: the native side holds only their pointers,
        /// so they are kept here from being collected.
        /// </summary>
        private System.Collections.ArrayList packetProcs = new System.Collections.ArrayList();
        private P2PClientManager()
        {
        }
        /// <summary>
        /// Runs the same cleanup as Dispose. Running it after an explicit Dispose does nothing
        /// more, because that call leaves the flag false and every address field zero.
        /// </summary>
        ~P2PClientManager()
        {
            Dispose();
        }
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static P2PClientManager GetInstance()
        {
            if (manager == null)
            {
                manager = new P2PClientManager();
            }
            return manager;
        }
        /// <summary>
        /// Clears the started flag before native initialization, so connection methods stay
        /// disabled until a later Start succeeds. The native result is returned unchanged.
        /// </summary>
        public int Init()
        {
            isp2pStarted = false;
            return init_p2p();
        }
        /// <summary>
        /// Copies the listener structure into a new unmanaged block and hands its address to the
        /// native logger. Only Dispose frees that block, so the address the native logger holds
        /// stays valid across Stop and a later Start.
        /// </summary>
        public void InitP2PLog(P2PLogListener p2pLogListener)
        {
            // fDeleteOld is false because a block fresh from AllocHGlobal holds no earlier
            // structure whose contents would need releasing.
            addrP2PLogListener = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PLogListener)));
            Marshal.StructureToPtr(p2pLogListener, addrP2PLogListener, false);
            init_log_p2p(addrP2PLogListener);
        }
        /// <summary>
        /// Clears the started flag and tears down the native library. Unlike Stop, it frees none of
        /// the address fields; those remain until Stop or Dispose.
        /// </summary>
        public void Destroy()
        {
            isp2pStarted = false;
            destroy_p2p();
        }
        /// <summary>
        /// Static, so parameters can be set through the class before any instance exists. Like the
        /// other setters, it does no started check.
        /// </summary>
        public static void SetParam(string name, string val)
        {
            set_param_strn_p2p(name, val);
        }
        public static void SetParam(string name, int val)
        {
            set_param_intn_p2p(name, val);
        }
        /// <summary>
        /// Forwards straight to native code, with no instance and no started check.
        /// </summary>
        public static void CleanupParam()
        {
            cleanup_param_all_p2p();
        }
        /// <summary>
        /// Copies both listener structures into unmanaged blocks, stores their addresses in fields
        /// and starts the native session with them. The native result is returned, and a value of
        /// zero or more marks the session as started.
        /// </summary>
        public int Start(string name, string passwd, P2PListener p2pListener, P2PAdapterListener p2pAdapterListener)
        {
            // Starts at -1 so that, if allocation or marshaling throws before the native call, the
            // finally block sees a failure and leaves the flag false.
            int rc = -1;
            try
            {
                addrP2PListener = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PListener)));
                Marshal.StructureToPtr(p2pListener, addrP2PListener, false);
                addrP2PAdapterListener = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PAdapterListener)));
                Marshal.StructureToPtr(p2pAdapterListener, addrP2PAdapterListener, false);
                // Assigning inside the return stores the result in rc before the finally block
                // reads it.
                return rc = start_p2p_alstnr(name, passwd, addrP2PListener, addrP2PAdapterListener);
            }
            finally
            {
                // Worked case: a native result of 0 sets the flag true, while a result of -3 or an
                // exception sets it false. The blocks allocated above are kept in either case and
                // freed later by Stop or Dispose.
                isp2pStarted = rc >= 0;
            }
        }
        /// <summary>
        /// Same as the other Start, except a licence structure is first copied into its own block.
        /// Its address is stored in a field and freed together with the listener blocks.
        /// </summary>
        public int Start(string name, string passwd, P2PLicense p2pLicense, P2PListener p2pListener, P2PAdapterListener p2pAdapterListener)
        {
            int rc = -1;
            try
            {
                addrP2PLicense = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PLicense)));
                Marshal.StructureToPtr(p2pLicense, addrP2PLicense, false);
                addrP2PListener = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PListener)));
                Marshal.StructureToPtr(p2pListener, addrP2PListener, false);
                addrP2PAdapterListener = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PAdapterListener)));
                Marshal.StructureToPtr(p2pAdapterListener, addrP2PAdapterListener, false);
                return rc = start_p2p_alstnr_lkey(name, passwd, addrP2PLicense, addrP2PListener, addrP2PAdapterListener);
            }
            finally
            {
                isp2pStarted = rc >= 0;
            }
        }
        /// <summary>
        /// Stops the native session, then frees the licence and listener blocks and clears the
        /// flag. The finally block makes the release and the flag reset happen even if stop_p2p
        /// throws.
        /// </summary>
        public void Stop()
        {
            try
            {
                stop_p2p();
            }
            finally
            {
                // Freed only after stop_p2p returns, so the native session has ended before the
                // addresses it was given go away.
                ReleaseP2PCallBacks();
                isp2pStarted = false;
            }
        }
        public string GetIp()
        {
            // An unstarted session gives an empty string, while a started session whose native
            // call returns a negative value gives null. Callers that must tell these cases apart
            // have to check for both.
            if (!isp2pStarted)
            {
                return string.Empty;
            }

            String ip = null;
            // Reserves 48 characters for the text the native side writes. The buffer is read back
            // only when the result is zero or more.
            StringBuilder ipString = new StringBuilder(48);
            int ret = get_ip_p2p(ipString);
            if (ret >= 0)
            {
                ip = ipString.ToString();
            }
            return ip;
        }
        /// <summary>
        /// An instance method, but like SetParam it forwards immediately with no started check.
        /// </summary>
        public void SetP2PParam(string name, string val)
        {
            set_p2pparam_strn_p2p(name, val);
        }
        public void SetP2PParam(string name, int val)
        {
            set_p2pparam_intn_p2p(name, val);
        }
        /// <summary>
        /// Opens a connection to peerName. It returns -1 without calling native code unless a
        /// successful Start has run since the last Init, Destroy or Stop. Otherwise it returns the
        /// native result.
        /// p2pConnInfo is sent in and is overwritten with what the native side leaves in the block.
        /// </summary>
        public int openConn(string peerName, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            // Checked before any allocation, so a call made before a successful Start allocates
            // nothing and leaves p2pConnInfo untouched.
            if (!isp2pStarted)
            {
                return -1;
            }
            // Both start at zero so the finally block can tell which blocks were actually
            // allocated if an allocation or copy throws part way through.
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                // The handler block lives only for this call and is freed in finally right after
                // the native call returns.
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                // The caller's P2PConnInfo value is copied in, so the native side starts from
                // whatever fields the caller filled.
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_p2pconn(peerName, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                // Runs whether the native call returned or threw, and copies the block's current
                // contents back into the ref argument before freeing it.
                if (addrConnInfo != IntPtr.Zero)
                {
                    // The copy back has to happen before FreeHGlobal, because reading the block
                    // after freeing it would read released memory.
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same allocate, call, copy-back and free sequence as openConn, with mtype passed through
        /// to the native call.
        /// </summary>
        public int OpenConn(string peerName, int mtype, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_mtype_p2pconn(peerName, mtype, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same sequence as openConn, adding an encryption type. It needs its own name because an
        /// OpenConn(string, int, handler, ref info) overload already takes mtype in that position,
        /// and two such signatures cannot coexist.
        /// </summary>
        public int OpenEnctypeConn(string peerName, int enctype, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_enc_p2pconn(peerName, enctype, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same sequence, passing both enctype and mtype to the native call with enctype first.
        /// </summary>
        public int OpenConn(string peerName, int enctype, int mtype, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_enc_mtype_p2pconn(peerName, enctype, mtype, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same sequence with appData passed as ANSI text. Overload resolution separates it from
        /// the int variants by the type of the second argument.
        /// </summary>
        public int OpenConn(string peerName, string appData, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_adata_p2pconn(peerName, appData, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same sequence with appData followed by mtype.
        /// </summary>
        public int OpenConn(string peerName, string appData, int mtype, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_adata_mtype_p2pconn(peerName, appData, mtype, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same sequence with enctype and appData, in int-then-string order to match the native
        /// import.
        /// </summary>
        public int OpenConn(string peerName, int enctype, string appData, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_enc_adata_p2pconn(peerName, enctype, appData, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// The fullest variant, passing enctype, appData and mtype together in that order.
        /// </summary>
        public int OpenConn(string peerName, int enctype, string appData, int mtype, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_enc_adata_mtype_p2pconn(peerName, enctype, appData, mtype, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// Same sequence as openConn, with conn passed as the second string to open_named_p2pconn.
        /// RejectNamedConn takes the same peerName and conn pair.
        /// </summary>
        public int OpenNamedConn(string peerName, String conn, P2PConnPgrsHandler p2pConnPgrsHndlr, ref P2PConnInfo p2pConnInfo)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            IntPtr addrConnPgrsHndlr = IntPtr.Zero;
            IntPtr addrConnInfo = IntPtr.Zero;
            try
            {
                addrConnPgrsHndlr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnPgrsHandler)));
                Marshal.StructureToPtr(p2pConnPgrsHndlr, addrConnPgrsHndlr, false);
                addrConnInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P2PConnInfo)));
                Marshal.StructureToPtr(p2pConnInfo, addrConnInfo, false);
                return open_named_p2pconn(peerName, conn, addrConnPgrsHndlr, addrConnInfo);
            }
            finally
            {
                if (addrConnInfo != IntPtr.Zero)
                {
                    p2pConnInfo = (P2PConnInfo)Marshal.PtrToStructure(addrConnInfo, typeof(P2PConnInfo));
                    Marshal.FreeHGlobal(addrConnInfo);
                }
                if (addrConnPgrsHndlr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrConnPgrsHndlr);
                }
            }
        }
        /// <summary>
        /// No blocks are involved here. The three strings are marshaled for the call only, and the
        /// native result is returned, or -1 when not started.
        /// </summary>
        public int RejectNamedConn(string peerName, String conn, String str)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            return reject_named_p2pconn(peerName, conn, str);
        }
        /// <summary>
        /// Returns -1 when not started and otherwise the native result. Nothing on the managed side
        /// is released here.
        /// </summary>
        public int CloseConn(string peerName)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            return close_p2pconn(peerName);
        }
        /// <summary>
        /// Follows the same empty-string, null and 48-character rules as GetIp(), for the named
        /// peer.
        /// </summary>
        public string GetIp(string peerName)
        {
            if (!isp2pStarted)
            {
                return string.Empty;
            }
            String ip = null;
            StringBuilder ipString = new StringBuilder(48);
            int ret = get_ip_p2pconn(peerName, ipString);
            if (ret >= 0)
            {
                ip = ipString.ToString();
            }
            return ip;
        }
        /// <summary>
        /// Returns silently when not started, so the caller cannot tell a skipped call from a
        /// forwarded one.
        /// </summary>
        public void ApplyRouteRules(bool rrules)
        {
            if (!isp2pStarted)
            {
                return;
            }
            apply_route_rules_p2p(rrules);
        }
        /// <summary>
        /// Adds a rule with no packet callbacks, so nothing is added to packetProcs.
        /// </summary>
        public int AddRouteRule(string src, int srcPort, string dst, int dstPort, int protocol, int direction, string peerName)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            return add_route_rule_p2p(src, srcPort, dst, dstPort, protocol, direction, peerName);
        }

        public int AddRouteRule(string src, int srcPort, string dst, int dstPort, int protocol, int direction, string peerName, IncomingPacketProc inpktproc)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            // Stored before the native call so the delegate is referenced from the moment the
            // native side receives its pointer. It is added even if the native call then fails,
            // and each call adds another entry.
            packetProcs.Add(inpktproc);
            return add_route_rule_inproc_p2p(src, srcPort, dst, dstPort, protocol, direction, peerName, inpktproc);
        }

        /// <summary>
        /// Both delegates are stored, incoming then outgoing, before the rule is handed to native
        /// code.
        /// </summary>
        public int AddRouteRule(string src, int srcPort, string dst, int dstPort, int protocol, int direction, string peerName, IncomingPacketProc inpktproc, OutgoingPacketProc outpktproc)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            packetProcs.Add(inpktproc);
            packetProcs.Add(outpktproc);
            return add_route_rule_inoutproc_p2p(src, srcPort, dst, dstPort, protocol, direction, peerName, inpktproc, outpktproc);
        }

        /// <summary>
        /// Returns -1 when not started and otherwise the native result. The seven arguments are
        /// passed in the same order as for AddRouteRule.
        /// </summary>
        public int DelRouteRule(string src, int srcPort, string dst, int dstPort, int protocol, int direction, string peerName)
        {
            if (!isp2pStarted)
            {
                return -1;
            }
            return del_route_rule_p2p(src, srcPort, dst, dstPort, protocol, direction, peerName);
        }

        /// <summary>
        /// Unlike the connection methods, these packet calls skip the started flag and return
        /// nothing, so a failure on the native side is not reported here.
        /// </summary>
        public void SendP2PPkt(String peerName, byte[] data, int length)
        {
            send_peer_p2ppkt(peerName, data, length);
        }
        public void SendP2PPkt(byte[] data, int length)
        {
            send_p2ppkt(data, length);
        }
        /// <summary>
        /// Passes peerName, data and length straight through. The same length precondition as for
        /// sending applies.
        /// </summary>
        public void RecvP2PPkt(String peerName, byte[] data, int length)
        {
            recv_p2ppkt(peerName, data, length);
        }
        /// <summary>
        /// Frees every unmanaged block this object holds: licence, listeners and log listener. A
        /// started session is stopped first, so the native side no longer uses them.
        /// </summary>
        public void Dispose()
        {
            // Stop is called only for a started session, and it already frees the licence and
            // listener blocks.
            if (isp2pStarted)
            {
                Stop();
            }
            // Harmless when Stop has just run, because each freed field was reset to zero. The log
            // block is released last, and only from here.
            ReleaseP2PCallBacks();
            ReleaseP2PCallBacksExt();
        }
        /// <summary>
        /// Frees the licence, adapter-listener and listener blocks in that order, zeroing each
        /// field right after its free so a second call skips it.
        /// </summary>
        protected void ReleaseP2PCallBacks()
        {
            // Any exception during freeing is discarded so Stop and Dispose still finish. A field
            // whose free threw keeps its address, and the blocks after it are not attempted.
            try
            {
                if (addrP2PLicense != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrP2PLicense);
                    addrP2PLicense = IntPtr.Zero;
                }
                if (addrP2PAdapterListener != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrP2PAdapterListener);
                    addrP2PAdapterListener = IntPtr.Zero;
                }
                if (addrP2PListener != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrP2PListener);
                    addrP2PListener = IntPtr.Zero;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Frees only the log listener block. Because it is separate from ReleaseP2PCallBacks, Stop
        /// leaves the log block in place, and only Dispose calls this.
        /// </summary>
        protected void ReleaseP2PCallBacksExt()
        {
            try
            {
                if (addrP2PLogListener != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(addrP2PLogListener);
                    addrP2PLogListener = IntPtr.Zero;
                }
            }
            catch
            {
            }
        }
    }
}
