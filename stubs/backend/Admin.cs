// Stand-in for the product's servers (which can't be had here): the admin commands. The CLI posts
// a command to /admin/COMMAND on the running server, its arguments one per line; the server runs it
// on the store and answers 200 with the output, or 400 with the error.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Backend
{
    static class Admin
    {
        public const string Usage =
            "adduser USER PASSWORD [FIRST LAST EMAIL] | addnetwork OWNER NAME | invite NETID USER | accept NETID USER"
            + " | show | version AVAILABLE REQUIRED UPGRADE | version none";

        public static bool IsCommand(string name)
        {
            return Array.IndexOf(new[] { "adduser", "addnetwork", "invite", "accept", "show", "version" }, name) >= 0;
        }

        // Runs a command on the server's store; returns what it prints.
        public static string Run(Store store, string command, string[] a)
        {
            switch (command)
            {
                case "adduser":
                    Need(a, a.Length == 2 || a.Length == 5, "adduser USER PASSWORD [FIRST LAST EMAIL]");
                    store.Register(a[0], Store.Sha1Hex(a[1]), At(a, 2), At(a, 3), At(a, 4), null);
                    return "added user " + a[0] + "\n";
                case "addnetwork":
                    Need(a, a.Length == 2, "addnetwork OWNER NAME");
                    return store.AddNetwork(a[0], a[1]) + "\n";
                case "invite":
                    Need(a, a.Length == 2, "invite NETID USER");
                    store.InviteNetworkMember(NetId(a[0]), a[1]);
                    return "invited " + a[1] + " to network " + a[0] + "\n";
                case "accept":
                    Need(a, a.Length == 2, "accept NETID USER");
                    store.AcceptNetworkInvite(NetId(a[0]), a[1]);
                    return a[1] + " joined network " + a[0] + "\n";
                case "show":
                    return store.Show();
                case "version":
                    Need(a, a.Length == 3 || (a.Length == 1 && a[0] == "none"), "version AVAILABLE REQUIRED UPGRADE | version none");
                    if (a.Length == 1)
                    {
                        store.SetVersion(null, null, null);
                    }
                    else
                    {
                        store.SetVersion(a[0], a[1], a[2]);
                    }
                    return "version " + string.Join(" ", a) + "\n";
                default:
                    throw new ServiceException("unknown command: " + command + "; commands: " + Usage);
            }
        }

        private static void Need(string[] a, bool ok, string usage)
        {
            if (!ok)
            {
                throw new ServiceException("usage: " + usage);
            }
        }

        private static string At(string[] a, int i)
        {
            return i < a.Length ? a[i] : null;
        }

        private static long NetId(string s)
        {
            long id;
            if (!long.TryParse(s, out id))
            {
                throw new ServiceException("not a network id: " + s);
            }
            return id;
        }

        // The CLI side: sends the command to the server at url; returns the exit code.
        public static int Send(string url, string command, string[] args)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url.TrimEnd('/') + "/admin/" + command);
                req.Method = "POST";
                req.ContentType = "text/plain; charset=utf-8";
                byte[] body = new UTF8Encoding(false).GetBytes(string.Join("\n", args));
                req.ContentLength = body.Length;
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
                using (var res = (HttpWebResponse)req.GetResponse())
                {
                    Console.Write(ReadAll(res));
                    return 0;
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse res)
            {
                Console.Error.Write("backend: " + ReadAll(res));
                return 1;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("backend: cannot reach the server at " + url + ": " + e.Message);
                return 1;
            }
        }

        private static string ReadAll(HttpWebResponse res)
        {
            using (var r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                return r.ReadToEnd();
            }
        }
    }
}
