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
                case "deleteUser":
                    store.CheckSelf(caller, (string)a[0]);
                    store.DeleteUser((string)a[0]);
                    return null;
                case "changePassword":
                    store.CheckSelf(caller, (string)a[0]);
                    store.ChangePassword((string)a[0], (string)a[1]);
                    return null;
                case "updateContact":
                    store.UpdateContact(caller, (Contact)a[0]);
                    return null;
                case "getContact":
                    return store.GetContact((string)a[0]);
                case "lookupContacts":
                    return store.LookupContacts((Contact)a[0]);
                case "addNetwork":
                    return store.AddNetwork((string)a[0], (string)a[1], (string[])a[2], 0, null);
                case "addNetworkWithType":
                    return store.AddNetwork((string)a[0], (string)a[1], (string[])a[2], (int)a[3], null);
                case "addNetworkWithAccess":
                    return store.AddNetwork((string)a[0], (string)a[1], (string[])a[2], 0, (string)a[3]);
                case "getNetworks":
                    return store.GetNetworks((string)a[0]).Cast<object>().ToArray();
                case "getNetwork":
                    return store.GetNetwork((long)a[0]);
                case "deleteNetwork":
                    store.DeleteNetwork((long)a[0], caller);
                    return null;
                case "inviteNetworkMember":
                    return store.InviteNetworkMember((long)a[0], (string)a[1]);
                case "inviteNetworkMemberByEmail":
                    return store.InviteNetworkMemberByEmail((long)a[0], (string)a[1]);
                case "inviteNetworkMemberByUser":
                    return store.InviteNetworkMemberByUser((long)a[0], (User)a[1], (Contact)a[2]);
                case "acceptNetworkInvite":
                    store.AcceptNetworkInvite((long)a[0], (string)a[1]);
                    return null;
                case "declineNetworkInvite":
                    store.DeclineNetworkInvite((long)a[0], (string)a[1]);
                    return null;
                case "leaveNetwork":
                    store.LeaveNetwork((long)a[0], (string)a[1]);
                    return null;
                case "deleteNetworkMember":
                    store.DeleteNetworkMember((long)a[0], (string)a[1]);
                    return null;
                case "getNotificationsFlatten":
                    return store.TakeNotifications((string)a[0]).Select(x => (object)new NotificationFlatten
                    {
                        id = x.Id, type = x.Type, username = x.Recipient, network = x.Network, member = x.Member
                    }).ToArray();
                case "getNotifications":
                    return store.TakeNotifications((string)a[0]).Select(ToTyped).ToArray();
                case "getSystemNotifications":
                    return store.GetSystemNotifications().Cast<object>().ToArray();
                default:
                    throw new ServiceException("method not served: " + method);
            }
        }

        private static object ToTyped(NotificationRecord x)
        {
            NetworkNotification n;
            switch ((NotificationType)x.Type)
            {
                case NotificationType.InviteNetwork: n = new InviteNetworkNotification(); break;
                case NotificationType.DeleteNetwork: n = new DeleteNetworkNotification(); break;
                case NotificationType.AddNetworkMember: n = new AddNetworkMemberNotification(); break;
                case NotificationType.DeleteNetworkMember: n = new DeleteNetworkMemberNotification(); break;
                case NotificationType.DeclineNetworkInvite: n = new DeclineNetworkInviteNotification(); break;
                case NotificationType.SignupNetworkMember: n = new SignupNetworkMemberNotification(); break;
                default: n = new UpdateMemberContactNotification(); break;
            }
            n.id = x.Id;
            n.type = x.Type;
            n.username = x.Recipient;
            n.network = x.Network;
            if (n is NetworkMemberNotification m)
            {
                m.member = x.Member;
            }
            return n;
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
