// Stand-in for the product's servers (which can't be had here): the broker the P2P engine stand-in
// logs in to. TCP, UTF-8 lines ending in "\n", fields split by "\t":
//   LOGIN user password       -> LOGIN OK ip | LOGIN ERR reason (nothing else is taken before it)
//   OPEN id peer nconn enctype adata
//                             -> peer gets NEW id from from-ip nconn enctype adata,
//                                or the opener gets OPENED id ERR offline
//   ACCEPT id from            -> opener gets OPENED id OK peer-ip
//   REJECT id from reason     -> opener gets OPENED id ERR reason (ERR gone if the peer goes first)
//   CLOSE peer                -> peer gets CLOSE from
//   LOGOUT or closing         -> every other client gets GONE user
// A second LOGIN of a user sends the first connection TERMINATE 1 and closes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Backend
{
    class Broker
    {
        private class Session
        {
            public TcpClient Client;
            public string Ip;
            public string User;
            public bool Replaced;

            public void Send(params string[] fields)
            {
                byte[] line = Encoding.UTF8.GetBytes(string.Join("\t", fields) + "\n");
                try
                {
                    Client.GetStream().Write(line, 0, line.Length);
                }
                catch (Exception)
                {
                    // A client that cannot take a line is closed; its reader thread then drops it.
                    Client.Close();
                }
            }
        }

        private class Pending
        {
            public string Id;
            public Session Opener;
            public Session Peer;
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, Session> online = new Dictionary<string, Session>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Pending> pending = new List<Pending>();
        private readonly Store store;
        private readonly TcpListener listener;

        public Broker(Store store, int port)
        {
            this.store = store;
            listener = new TcpListener(IPAddress.Any, port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true, Name = "broker client" }.Start();
                    }
                    catch (SocketException e)
                    {
                        Console.WriteLine("broker: " + e.Message);
                    }
                }
            }) { IsBackground = true, Name = "broker" }.Start();
        }

        private void Serve(TcpClient client)
        {
            var s = new Session { Client = client };
            try
            {
                client.NoDelay = true;
                client.SendTimeout = 10000;
                IPAddress ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
                s.Ip = (ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip).ToString();
                var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Handle(s, line.Split('\t'));
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            finally
            {
                lock (sync)
                {
                    if (!s.Replaced)
                    {
                        Drop(s);
                    }
                }
                client.Close();
            }
        }

        private static string Field(string[] f, int i)
        {
            return i < f.Length ? f[i] : "";
        }

        private void Handle(Session s, string[] f)
        {
            string command = f[0];
            if (command == "LOGIN")
            {
                Login(s, Field(f, 1), Field(f, 2));
                return;
            }
            lock (sync)
            {
                if (s.User == null || s.Replaced)
                {
                    Console.WriteLine("broker {0}: {1} before LOGIN ignored", s.Ip, command);
                    return;
                }
                Session peer;
                switch (command)
                {
                    case "OPEN":
                        if (!online.TryGetValue(Field(f, 2), out peer))
                        {
                            s.Send("OPENED", Field(f, 1), "ERR", "offline");
                            return;
                        }
                        pending.Add(new Pending { Id = Field(f, 1), Opener = s, Peer = peer });
                        peer.Send("NEW", Field(f, 1), s.User, s.Ip, Field(f, 3), Field(f, 4), Field(f, 5));
                        break;
                    case "ACCEPT":
                    case "REJECT":
                        Pending p = pending.FirstOrDefault(x => x.Peer == s && x.Id == Field(f, 1)
                            && string.Equals(x.Opener.User, Field(f, 2), StringComparison.OrdinalIgnoreCase));
                        if (p == null)
                        {
                            Console.WriteLine("broker {0}: {1} {2} from {3}: no such request", s.User, command, Field(f, 1), Field(f, 2));
                            return;
                        }
                        pending.Remove(p);
                        if (command == "ACCEPT")
                        {
                            p.Opener.Send("OPENED", p.Id, "OK", s.Ip);
                        }
                        else
                        {
                            p.Opener.Send("OPENED", p.Id, "ERR", Field(f, 3));
                        }
                        break;
                    case "CLOSE":
                        if (online.TryGetValue(Field(f, 1), out peer))
                        {
                            peer.Send("CLOSE", s.User);
                        }
                        break;
                    case "LOGOUT":
                        Drop(s);
                        break;
                    default:
                        Console.WriteLine("broker {0}: unknown command {1} ignored", s.User, command);
                        break;
                }
            }
        }

        private void Login(Session s, string user, string password)
        {
            string name = store.Authenticate(user, password);
            lock (sync)
            {
                if (name == null)
                {
                    Console.WriteLine("broker {0}: LOGIN {1} refused", s.Ip, user);
                    s.Send("LOGIN", "ERR", "bad user name or password");
                    return;
                }
                if (s.User != null && !string.Equals(s.User, name, StringComparison.OrdinalIgnoreCase))
                {
                    Drop(s);
                }
                Session old;
                if (online.TryGetValue(name, out old) && old != s)
                {
                    old.Replaced = true;
                    FailPending(old);
                    old.Send("TERMINATE", "1");
                    old.Client.Close();
                    Console.WriteLine("broker {0}: replaced by a new login from {1}", name, s.Ip);
                }
                online[name] = s;
                s.User = name;
                Console.WriteLine("broker {0}: logged in from {1}", name, s.Ip);
                s.Send("LOGIN", "OK", s.Ip);
            }
        }

        // Called under the lock: the session's user is no longer logged in; the others are told.
        private void Drop(Session s)
        {
            string user = s.User;
            Session current;
            if (user == null || !online.TryGetValue(user, out current) || current != s)
            {
                return;
            }
            online.Remove(user);
            s.User = null;
            FailPending(s);
            Console.WriteLine("broker {0}: gone", user);
            foreach (Session other in online.Values.ToList())
            {
                other.Send("GONE", user);
            }
        }

        // Called under the lock: requests to the session fail as gone, its own are forgotten.
        private void FailPending(Session s)
        {
            foreach (Pending p in pending.Where(x => x.Peer == s || x.Opener == s).ToList())
            {
                pending.Remove(p);
                if (p.Peer == s && p.Opener != s)
                {
                    p.Opener.Send("OPENED", p.Id, "ERR", "gone");
                }
            }
        }
    }
}
