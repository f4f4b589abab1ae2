using p2pclient;

namespace BelvaTro.utils
{
    /// <summary>
    /// Turns a user's rule into the engine's route rules for that peer: a VPN rule lets TCP, UDP
    /// and ICMP through on the port (0 = any), a file rule TCP only.
    /// </summary>
    public class RouteRuleManager : IRouteRuleManager
    {
        private P2PClientManager p2pManager;

        public RouteRuleManager(P2PClientManager p2pManager)
        {
            this.p2pManager = p2pManager;
        }
        ~RouteRuleManager()
        {
            Dispose();
        }
        public void Dispose()
        {
            p2pManager = null;
        }
        public bool Disabled(string userId)
        {
            return p2pManager == null;
        }
        public void AddRouteRule(string userId, int port, bool InDirection, bool isVPNRules)
        {
            SetRouteRule(true, userId, port, InDirection, isVPNRules);
        }
        public void DelRouteRule(string userId, int port, bool InDirection, bool isVPNRules)
        {
            SetRouteRule(false, userId, port, InDirection, isVPNRules);
        }
        private void SetRouteRule(bool add, string userId, int port, bool InDirection, bool isVPNRules)
        {
            int[] protocols = isVPNRules
                ? new int[] { P2PClientManager.PROTOCOL_TCP, P2PClientManager.PROTOCOL_UDP, P2PClientManager.PROTOCOL_ICMP }
                : new int[] { P2PClientManager.PROTOCOL_TCP };
            // Inbound: from the peer's address to the local port; outbound: to the peer's port.
            string src = InDirection ? P2PClientManager.ROUTER_PEER_IP : null;
            string dst = InDirection ? null : P2PClientManager.ROUTER_PEER_IP;
            int direction = InDirection ? P2PClientManager.ROUTER_INDIRECTION : P2PClientManager.ROUTER_OUTDIRECTION;
            foreach (int protocol in protocols)
            {
                if (add)
                    p2pManager.AddRouteRule(src, 0, dst, port, protocol, direction, userId);
                else
                    p2pManager.DelRouteRule(src, 0, dst, port, protocol, direction, userId);
            }
        }
    }
}
