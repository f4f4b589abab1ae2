// Stand-in for the product's servers (which can't be had here): the command line.
//
//   mono bin/backend.exe serve [--prefix http://+:8471/] [--broker-port 8472] [--data FILE]
//       Runs the servers until killed: on the HttpListener prefix the main web service
//       (/peernetwork/services/CalmeTroWebServiceV2), the registration service (.../CalmeTroRegWebServiceV2),
//       the config service (.../CalmeTroConfigWebService), the update version file
//       (/download/remote/win_version.xml), the forgot-account form (/public/entry) and the admin
//       commands (/admin/...); on the TCP port the broker for the P2P engine. The data is kept in FILE
//       (default backend-data.xml in the current folder), saved after every change.
//
//   mono bin/backend.exe [--url http://127.0.0.1:8471/] COMMAND ARGS...
//       Sends an admin command to the running server:
//       adduser USER PASSWORD [FIRST LAST EMAIL]   a user (the password is plain)
//       addnetwork OWNER NAME                      a network; prints its id
//       invite NETID USER                          as inviteNetworkMember
//       accept NETID USER                          as acceptNetworkInvite
//       show                                       users, networks, pending notifications, ...
//       version AVAILABLE REQUIRED UPGRADE         the update version file
//       version none                               no update version file (404)
//   Exit code 0 on success, 1 with a message on error.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Backend
{
    static class Program
    {
        static int Main(string[] args)
        {
            string prefix = "http://+:8471/";
            string url = "http://127.0.0.1:8471/";
            string dataFile = "backend-data.xml";
            int brokerPort = 8472;
            var rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                bool hasValue = i + 1 < args.Length;
                if (args[i] == "--prefix" && hasValue)
                {
                    prefix = args[++i];
                }
                else if (args[i] == "--url" && hasValue)
                {
                    url = args[++i];
                }
                else if (args[i] == "--data" && hasValue)
                {
                    dataFile = args[++i];
                }
                else if (args[i] == "--broker-port" && hasValue && int.TryParse(args[i + 1], out brokerPort))
                {
                    i++;
                }
                else
                {
                    rest.Add(args[i]);
                }
            }
            if (rest.Count == 1 && rest[0] == "serve")
            {
                return Serve(prefix, brokerPort, dataFile);
            }
            if (rest.Count >= 1 && Admin.IsCommand(rest[0]))
            {
                return Admin.Send(url, rest[0], rest.GetRange(1, rest.Count - 1).ToArray());
            }
            Console.Error.WriteLine("usage: backend.exe serve [--prefix http://+:8471/] [--broker-port 8472] [--data FILE]");
            Console.Error.WriteLine("       backend.exe [--url http://127.0.0.1:8471/] " + Admin.Usage);
            return 1;
        }

        static int Serve(string prefix, int brokerPort, string dataFile)
        {
            try
            {
                var store = new Store(dataFile);
                var web = new WebServer(store, prefix.EndsWith("/") ? prefix : prefix + "/");
                var broker = new Broker(store, brokerPort);
                web.Start();
                broker.Start();
                Console.WriteLine("backend: listening on {0} and broker port {1}, data in {2}", prefix, brokerPort, System.IO.Path.GetFullPath(dataFile));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("backend: cannot start: " + e.Message);
                return 1;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
