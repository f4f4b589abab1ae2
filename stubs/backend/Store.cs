// Stand-in for the product's servers (which can't be had here): what the services do to the kept
// data. Every operation takes the one lock; every change is saved to the data file before it returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RallaLix.VellaVel;

namespace Backend
{
    class Store
    {
        private static readonly StringComparer Names = StringComparer.OrdinalIgnoreCase;

        private readonly object sync = new object();
        private readonly string path;
        private readonly Data data;

        public Store(string path)
        {
            this.path = path;
            data = Data.Load(path);
        }

        public static string Sha1Hex(string text)
        {
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        private void Save()
        {
            data.Save(path);
        }

        private UserRecord FindUser(string username)
        {
            return data.Users.FirstOrDefault(u => Names.Equals(u.Username, username));
        }

        private UserRecord GetUser(string username)
        {
            UserRecord u = FindUser(username);
            if (u == null)
            {
                throw new ServiceException("unknown user: " + username);
            }
            return u;
        }

        private NetworkRecord GetNetworkRecord(long id)
        {
            NetworkRecord n = data.Networks.FirstOrDefault(x => x.Id == id);
            if (n == null)
            {
                throw new ServiceException("unknown network: " + id);
            }
            return n;
        }

        private static MemberRecord FindMember(NetworkRecord n, string username)
        {
            return n.Members.FirstOrDefault(m => Names.Equals(m.Username, username));
        }

        private static MemberRecord GetMember(NetworkRecord n, string username)
        {
            MemberRecord m = FindMember(n, username);
            if (m == null)
            {
                throw new ServiceException(username + " is not a member of network " + n.Id);
            }
            return m;
        }

        private Contact ToContact(UserRecord u)
        {
            return new Contact
            {
                id = u.Id, username = u.Username, fname = u.Fname, lname = u.Lname, email = u.Email,
                alias = u.Alias, type = 0, userStatus = 0
            };
        }

        private Member ToMember(MemberRecord m)
        {
            UserRecord u = FindUser(m.Username);
            Contact c = u != null ? ToContact(u) : new Contact { username = m.Username, type = 0, userStatus = 0 };
            return new Member { contact = c, status = m.Status };
        }

        private Network ToNetwork(NetworkRecord n)
        {
            return new Network
            {
                id = n.Id, name = n.Name, owner = n.Owner,
                members = n.Members.Select(ToMember).ToArray()
            };
        }

        private void Notify(string recipient, NotificationType type, long network, string member)
        {
            data.Notifications.Add(new NotificationRecord
            {
                Id = ++data.LastNotificationId, Recipient = recipient, Type = (int)type, Network = network, Member = member
            });
        }

        // Notifies every member of the network except those named.
        private void NotifyMembers(NetworkRecord n, NotificationType type, string member, params string[] except)
        {
            foreach (MemberRecord m in n.Members)
            {
                if (!except.Any(e => Names.Equals(e, m.Username)))
                {
                    Notify(m.Username, type, n.Id, member);
                }
            }
        }

        // ---- users ----

        // The user's name as kept when the password (plain) is right, null otherwise.
        public string Authenticate(string username, string password)
        {
            lock (sync)
            {
                UserRecord u = FindUser(username);
                return u != null && u.PasswordSha1 == Sha1Hex(password ?? "") ? u.Username : null;
            }
        }

        // password: the SHA-1 hex of the plain one, as the client sends it.
        public void Register(string username, string password, string fname, string lname, string email, string alias)
        {
            lock (sync)
            {
                username = username?.Trim();
                if (string.IsNullOrEmpty(username))
                {
                    throw new ServiceException("the user name is empty");
                }
                if (username.IndexOfAny(new[] { '\t', '\n', '\r', ':' }) >= 0)
                {
                    throw new ServiceException("the user name holds a character that is not allowed");
                }
                if (FindUser(username) != null)
                {
                    throw new ServiceException("the user name is taken: " + username);
                }
                if (string.IsNullOrEmpty(password))
                {
                    throw new ServiceException("the password is empty");
                }
                data.Users.Add(new UserRecord
                {
                    Id = ++data.LastUserId, Username = username, PasswordSha1 = password.ToLowerInvariant(),
                    Fname = fname, Lname = lname, Email = email, Alias = alias
                });
                Save();
            }
        }

        public void CheckSelf(string caller, string username)
        {
            lock (sync)
            {
                GetUser(username);
                if (!Names.Equals(caller, username))
                {
                    throw new ServiceException("authenticated as " + caller + ", not as " + username);
                }
            }
        }

        public Contact GetContact(string username)
        {
            lock (sync)
            {
                return ToContact(GetUser(username));
            }
        }

        // ---- networks ----

        public Network[] GetNetworks(string username)
        {
            lock (sync)
            {
                UserRecord u = GetUser(username);
                return data.Networks
                    .Where(n => Names.Equals(n.Owner, u.Username) || FindMember(n, u.Username)?.Status == 1)
                    .Select(ToNetwork).ToArray();
            }
        }

        public Network GetNetwork(long id)
        {
            lock (sync)
            {
                return ToNetwork(GetNetworkRecord(id));
            }
        }

        public long AddNetwork(string owner, string name)
        {
            lock (sync)
            {
                UserRecord u = GetUser(owner);
                if (string.IsNullOrEmpty(name))
                {
                    throw new ServiceException("the network name is empty");
                }
                var n = new NetworkRecord { Id = ++data.LastNetworkId, Name = name, Owner = u.Username };
                n.Members.Add(new MemberRecord { Username = u.Username, Status = 1 });
                data.Networks.Add(n);
                Save();
                return n.Id;
            }
        }

        public void InviteNetworkMember(long netId, string username)
        {
            lock (sync)
            {
                NetworkRecord n = GetNetworkRecord(netId);
                UserRecord u = GetUser(username);
                if (FindMember(n, u.Username) != null)
                {
                    throw new ServiceException(u.Username + " is already a member of network " + n.Id);
                }
                n.Members.Add(new MemberRecord { Username = u.Username, Status = 0 });
                Notify(u.Username, NotificationType.InviteNetwork, n.Id, null);
                NotifyMembers(n, NotificationType.AddNetworkMember, u.Username, u.Username);
                Save();
            }
        }

        public void AcceptNetworkInvite(long netId, string username)
        {
            lock (sync)
            {
                NetworkRecord n = GetNetworkRecord(netId);
                MemberRecord m = GetMember(n, username);
                if (m.Status == 1)
                {
                    return;
                }
                m.Status = 1;
                NotifyMembers(n, NotificationType.SignupNetworkMember, m.Username, m.Username);
                Save();
            }
        }

        public void LeaveNetwork(long netId, string username)
        {
            lock (sync)
            {
                NetworkRecord n = GetNetworkRecord(netId);
                MemberRecord m = GetMember(n, username);
                if (Names.Equals(n.Owner, m.Username))
                {
                    throw new ServiceException("the owner cannot leave network " + n.Id + "; delete it instead");
                }
                n.Members.Remove(m);
                NotifyMembers(n, NotificationType.DeleteNetworkMember, m.Username);
                Save();
            }
        }

        // ---- notifications ----

        // The user's pending notifications, removed from its queue.
        public List<NotificationRecord> TakeNotifications(string username)
        {
            lock (sync)
            {
                UserRecord u = GetUser(username);
                List<NotificationRecord> taken = data.Notifications.Where(x => Names.Equals(x.Recipient, u.Username)).ToList();
                if (taken.Count > 0)
                {
                    data.Notifications.RemoveAll(taken.Contains);
                    Save();
                }
                return taken;
            }
        }

        // ---- update version file, forgot account ----

        // The three version strings, or null when there is no version file.
        public string[] GetVersion()
        {
            lock (sync)
            {
                return data.NoVersionFile ? null : new[] { data.VersionAvailable, data.VersionRequired, data.VersionUpgrade };
            }
        }

        public void SetVersion(string available, string required, string upgrade)
        {
            lock (sync)
            {
                data.NoVersionFile = available == null;
                if (available != null)
                {
                    data.VersionAvailable = available;
                    data.VersionRequired = required;
                    data.VersionUpgrade = upgrade;
                }
                Save();
            }
        }

        // A forgotten password (by user name) or user name (by e-mail): true and a reminder kept when
        // the user is known.
        public bool Forgot(string kind, string username, string email)
        {
            lock (sync)
            {
                UserRecord u = username != null ? FindUser(username)
                    : data.Users.FirstOrDefault(x => !string.IsNullOrEmpty(email) && Names.Equals(x.Email, email));
                if (u == null)
                {
                    return false;
                }
                data.Reminders.Add(new ReminderRecord { Kind = kind, Username = u.Username, Email = u.Email, Time = DateTime.UtcNow });
                Save();
                return true;
            }
        }

        public string Show()
        {
            lock (sync)
            {
                var sb = new StringBuilder();
                sb.AppendLine("users:");
                foreach (UserRecord u in data.Users)
                {
                    sb.AppendFormat("  {0} (id {1}) name='{2} {3}' email='{4}' alias='{5}'\n", u.Username, u.Id, u.Fname, u.Lname, u.Email, u.Alias);
                }
                sb.AppendLine("networks:");
                foreach (NetworkRecord n in data.Networks)
                {
                    sb.AppendFormat("  {0} '{1}' owner={2}\n", n.Id, n.Name, n.Owner);
                    foreach (MemberRecord m in n.Members)
                    {
                        sb.AppendFormat("    {0} {1}\n", m.Username, m.Status == 1 ? "joined" : "invited");
                    }
                }
                sb.AppendLine("notifications:");
                foreach (NotificationRecord x in data.Notifications)
                {
                    sb.AppendFormat("  {0}: #{1} {2} network={3} member={4}\n", x.Recipient, x.Id, (NotificationType)x.Type, x.Network, x.Member);
                }
                sb.AppendLine("reminders:");
                foreach (ReminderRecord x in data.Reminders)
                {
                    sb.AppendFormat("  {0:u} {1} for {2} <{3}>\n", x.Time, x.Kind, x.Username, x.Email);
                }
                sb.AppendFormat("version: {0}\n", data.NoVersionFile ? "none" : data.VersionAvailable + " " + data.VersionRequired + " " + data.VersionUpgrade);
                return sb.ToString();
            }
        }
    }
}
