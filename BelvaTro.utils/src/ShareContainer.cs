using System.Collections;
using System.IO;
using BelvaTro.utils;
using LeafPluginManager.p2p.Plugin;
using LeafShareManager.p2p.Share;
using p2pclient;
using RallaLix.Model;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;

namespace BelvaTro
{
    public delegate void ShareEventHandler(Hashtable data);

    /// <summary>
    /// The one owner of the share manager, the Xbox rules and the route rules. Start runs after
    /// login, Stop on logout (exit false) and on exit (true). Every event of the share manager
    /// (key "typeCallback") goes on to OnShareEvent.
    /// </summary>
    public static class ShareContainer
    {
        private delegate void ServerStateHandler(int status, string msg);

        private const int CONNECTION_VERSION = 3;
        private const int FILE_PORT = 445;

        private static ShareManager shareManager = new ShareManager(new ShareEventHandler(OnShareManagerEvent), new ServerStateHandler(OnServerState));
        private static IRouteRuleManager routeRuleManager = new RouteRuleManager(P2PClientManager.GetInstance());
        private static XBOXRule xboxRule;

        public static event ShareEventHandler OnShareEvent;

        /// <summary>
        /// userData holds "LocalSettings", "ApplicationData", "Username" and "Subusername".
        /// </summary>
        public static void Start(Hashtable userData, PluginManager plgnManager)
        {
            xboxRule = new XBOXRule(new XboxRuleManager(P2PClientManager.GetInstance(), plgnManager));
            shareManager.InitUserData(userData);
            shareManager.StartServer();
        }

        public static void Stop(bool exit)
        {
            shareManager.Dispose(exit);
            xboxRule.Dispose();
        }

        private static void OnShareManagerEvent(Hashtable data)
        {
            ShareEventHandler handler = OnShareEvent;
            if (handler != null)
                handler(data);
        }

        private static void OnServerState(int status, string msg)
        {
            Configuration.ToConsole("ShareContainer, share server state {0} {1}", status, msg);
        }

        public static void InitilizeRemoteShare(string ip, string netId)
        {
            // One link per address serves every network of that peer.
            if (UserConnection.GetConnection(ip) == null)
                shareManager.InitilizeConnection(ip, CONNECTION_VERSION);
            shareManager.ConnectToNetwork(ip, netId);
            shareManager.BeginInitilizeData(ip, netId);
        }

        public static bool CheckConnection(string ip)
        {
            return shareManager.CheckConnection(ip);
        }

        public static void SendMessageToChat(string ip, string netId, string message)
        {
            shareManager.SendMessageToChat(ip, netId, message);
        }

        public static void XboxConnect(string ip, string netId)
        {
            shareManager.ConnectToXbox(ip, netId);
        }

        public static void XboxDisconnect(string ip, string netId)
        {
            shareManager.DisconnectFromXbox(ip, netId);
        }

        public static void NotifyFromXbox(string ip, string netId, string userId, bool isConnect)
        {
            shareManager.NotifyFromXbox(ip, netId, userId, isConnect);
        }

        public static ShareCollection GetRemoteShares(string userId, string netId)
        {
            return shareManager.GetRemoteShares(userId, netId);
        }

        public static ShareCollection GetLocalShare(string netId, int type)
        {
            return shareManager.GetShares(netId, type);
        }

        public static void AddOpeningConnToNetwork(INetworkBase network)
        {
            shareManager.AddNetwork(network);
        }

        public static void RemoveOpeningConnToNetwork(INetworkBase network)
        {
            shareManager.RemoveNetwork(network);
        }

        public static void OnRemoveNetwork(string netId)
        {
            shareManager.RemoveNetwork(netId);
        }

        public static void SetXBoxRule(string userId, string netId, bool enable, bool InDirection, IShareBase share)
        {
            xboxRule.SetRule(userId, netId, enable, InDirection, share);
        }

        public static ArrayList GetUserList(string netId)
        {
            return xboxRule.GetUserList(netId);
        }

        public static void SetVpnRule(string userId, string netId, bool enable, bool InDirection)
        {
            SetRouteRule(userId, 0, enable, InDirection, true);
        }

        public static void SetFileRule(string userId, string netId, bool enable, bool InDirection)
        {
            SetRouteRule(userId, FILE_PORT, enable, InDirection, false);
        }

        private static void SetRouteRule(string userId, int port, bool enable, bool InDirection, bool isVPNRules)
        {
            if (enable)
                routeRuleManager.AddRouteRule(userId, port, InDirection, isVPNRules);
            else
                routeRuleManager.DelRouteRule(userId, port, InDirection, isVPNRules);
        }

        /// <summary>
        /// The folder of that name beside the local shares, made if missing.
        /// </summary>
        public static string GetRemoteFolder(string name)
        {
            string path = Path.Combine(shareManager.DefaultPath, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
