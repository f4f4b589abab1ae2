using System;
using System.Net;
using System.Text;
using System.Xml;
using p2pclient;

namespace p2pnetwork
{
    /// <summary>
    /// The client's way into the product's network: the P2P engine, and the config service whose
    /// address Init keeps. The config service answers a GET with
    /// &lt;config&gt;&lt;peerNetworkURL/&gt;&lt;peerNetworkRegURL/&gt;&lt;/config&gt;, the addresses of
    /// the web service and of the registration service.
    /// </summary>
    public class P2PNetwork
    {
        static P2PNetwork instance;

        private string configServer = string.Empty;
        private string peerNetworkURL = string.Empty;
        private string peerNetworkRegURL = string.Empty;
        private P2PClientManager manager;

        private P2PNetwork()
        {
        }

        public static P2PNetwork GetInstance()
        {
            if (instance == null)
            {
                instance = new P2PNetwork();
            }
            return instance;
        }

        /// <summary>
        /// Initializes the engine and gives it the global parameters this side knows: the program's
        /// folder and the config server's host. A negative result is the engine's error code.
        /// </summary>
        public int Init(string configServer)
        {
            this.configServer = configServer;
            manager = P2PClientManager.GetInstance();
            int rc = manager.Init();
            if (rc >= 0)
            {
                P2PClientManager.SetParam(P2PClientManager.PARAM_BASEDIR, AppDomain.CurrentDomain.BaseDirectory);
                P2PClientManager.SetParam(P2PClientManager.PARAM_SERVER_HOST, new Uri(configServer).Host);
            }
            return rc;
        }

        public P2PClientManager getP2PClientManager()
        {
            return manager;
        }

        public void Destroy()
        {
            manager.Destroy();
            manager.Dispose();
        }

        /// <summary>
        /// Asks the config service, as this user, for the web service's address; -1 when it can't
        /// be asked.
        /// </summary>
        public int Config(string user, string pass, IWebProxy proxy)
        {
            XmlDocument config = GetConfig(user + ":" + pass, proxy);
            if (config == null)
            {
                return -1;
            }
            peerNetworkURL = config.DocumentElement["peerNetworkURL"].InnerText;
            return 0;
        }

        public string getPeerNetworkURL()
        {
            return peerNetworkURL;
        }

        /// <summary>
        /// Asks the config service for the registration service's address; -1 when it can't be
        /// asked.
        /// </summary>
        public int ConfigReg(IWebProxy proxy)
        {
            XmlDocument config = GetConfig(null, proxy);
            if (config == null)
            {
                return -1;
            }
            peerNetworkRegURL = config.DocumentElement["peerNetworkRegURL"].InnerText;
            return 0;
        }

        public string getPeerNetworkRegURL()
        {
            return peerNetworkRegURL;
        }

        private XmlDocument GetConfig(string credentials, IWebProxy proxy)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(configServer);
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                if (credentials != null)
                {
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
                }
                using (WebResponse response = request.GetResponse())
                {
                    XmlDocument config = new XmlDocument();
                    config.XmlResolver = null;
                    config.Load(response.GetResponseStream());
                    return config;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
