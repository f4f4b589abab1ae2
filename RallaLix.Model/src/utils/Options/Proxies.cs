using System;
using System.ComponentModel;
using System.Net;

namespace RallaLix.Model.utils.Options
{
    /// <summary>
    /// Address and port of each proxy kind. ToString gives "http=h:p;https=h:p;socks4=h:p;socks5=h:p",
    /// the form NetProxyData parses back.
    /// </summary>
    public class Proxies : INotifyPropertyChanged
    {
        private string httpAddress = string.Empty;
        private string httpPort = string.Empty;
        private string httpsAddress = string.Empty;
        private string httpsPort = string.Empty;
        private string socks4Address = string.Empty;
        private string socks4Port = string.Empty;
        private string socks5Address = string.Empty;
        private string socks5Port = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string HttpProxyAddress { get { return httpAddress; } set { Set(ref httpAddress, value, "HttpProxyAddress"); } }
        public string HttpProxyPort { get { return httpPort; } set { Set(ref httpPort, value, "HttpProxyPort"); } }
        public string HttpsProxyAddress { get { return httpsAddress; } set { Set(ref httpsAddress, value, "HttpsProxyAddress"); } }
        public string HttpsProxyPort { get { return httpsPort; } set { Set(ref httpsPort, value, "HttpsProxyPort"); } }
        public string Socks4ProxyAddress { get { return socks4Address; } set { Set(ref socks4Address, value, "Socks4ProxyAddress"); } }
        public string Socks4ProxyPort { get { return socks4Port; } set { Set(ref socks4Port, value, "Socks4ProxyPort"); } }
        public string Socks5ProxyAddress { get { return socks5Address; } set { Set(ref socks5Address, value, "Socks5ProxyAddress"); } }
        public string Socks5ProxyPort { get { return socks5Port; } set { Set(ref socks5Port, value, "Socks5ProxyPort"); } }

        /// <summary>
        /// True when no proxy address of any kind is set.
        /// </summary>
        public bool IsEmpty()
        {
            return StringUtils.IsEmpty(httpAddress) && StringUtils.IsEmpty(httpsAddress) && StringUtils.IsEmpty(socks4Address) && StringUtils.IsEmpty(socks5Address);
        }

        public void ResetProxySettings()
        {
            HttpProxyAddress = HttpProxyPort = HttpsProxyAddress = HttpsProxyPort = string.Empty;
            Socks4ProxyAddress = Socks4ProxyPort = Socks5ProxyAddress = Socks5ProxyPort = string.Empty;
        }

        /// <summary>
        /// The HTTP proxy, else the HTTPS one; null (no proxy) when neither is set. SOCKS proxies are
        /// not web proxies.
        /// </summary>
        public IWebProxy GetWebProxy(NetworkCredential credential)
        {
            string address = !StringUtils.IsEmpty(httpAddress) ? httpAddress : httpsAddress;
            string port = !StringUtils.IsEmpty(httpAddress) ? httpPort : httpsPort;
            if (StringUtils.IsEmpty(address))
            {
                return null;
            }
            WebProxy proxy = new WebProxy(StringUtils.IsEmpty(port) ? address : string.Format("{0}:{1}", address, port), true);
            proxy.Credentials = credential;
            return proxy;
        }

        public override string ToString()
        {
            return string.Format("http={0}:{1};https={2}:{3};socks4={4}:{5};socks5={6}:{7}",
                httpAddress, httpPort, httpsAddress, httpsPort, socks4Address, socks4Port, socks5Address, socks5Port);
        }

        private void Set(ref string field, string value, string name)
        {
            if (field != value)
            {
                field = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
