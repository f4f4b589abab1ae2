// Stand-in for the product's servers (which can't be had here): the methods of the main web service
// (CalmeTroWebServiceV2) and the registration service (CalmeTroRegWebServiceV2), mapped onto the store.
using System.Linq;
using RallaLix.VellaVel;
using Reg = RallaLix.IxsaLia;

namespace Backend
{
    class Services
    {
        private readonly Store store;

        public Services(Store store)
        {
            this.store = store;
        }

        // One call of the main service by the authenticated user; returns the result (null for void).
        public object CallMain(string caller, string method, object[] a)
        {
            switch (method)
            {
                case "login":
                    store.CheckSelf(caller, (string)a[0]);
                    return null;
                case "getContact":
                    return store.GetContact((string)a[0]);
                case "getNetworks":
                    return store.GetNetworks((string)a[0]).Cast<object>().ToArray();
                case "getNetwork":
                    return store.GetNetwork((long)a[0]);
                case "acceptNetworkInvite":
                    store.AcceptNetworkInvite((long)a[0], (string)a[1]);
                    return null;
                case "leaveNetwork":
                    store.LeaveNetwork((long)a[0], (string)a[1]);
                    return null;
                case "getNotificationsFlatten":
                    return store.TakeNotifications((string)a[0]).Select(x => (object)new NotificationFlatten
                    {
                        id = x.Id, type = x.Type, username = x.Recipient, network = x.Network, member = x.Member
                    }).ToArray();
                default:
                    throw new ServiceException("method not served: " + method);
            }
        }

        // One call of the registration service (no authentication).
        public object CallReg(string method, object[] a)
        {
            switch (method)
            {
                case "registerUser":
                {
                    var u = (Reg.User)a[0];
                    var c = (Reg.Contact)a[1];
                    store.Register(u?.username ?? c?.username, u?.password, c?.fname, c?.lname, c?.email, c?.alias);
                    return null;
                }
                case "registerUserByUsername":
                {
                    var c = (Reg.Contact)a[3];
                    store.Register((string)a[0], (string)a[1], c?.fname, c?.lname, c?.email, c?.alias);
                    return null;
                }
                default:
                    throw new ServiceException("method not served: " + method);
            }
        }
    }
}
