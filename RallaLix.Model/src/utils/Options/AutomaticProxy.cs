using System;
using System.Net;
using Microsoft.Win32;

namespace RallaLix.Model.utils.Options
{
    /// <summary>
    /// The system's proxy: the fixed proxy of the Internet settings (ProxyEnable/ProxyServer), or the
    /// one the system proxy picks for an address.
    /// </summary>
    public class AutomaticProxy
    {
        private const string KEY_INTERNET_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        private bool isDefaultIEProxy;
        private string defaultProxy = string.Empty;
        private bool autoDetect;

        public static AutomaticProxy GetProxyFromIESettings()
        {
            AutomaticProxy proxy = new AutomaticProxy();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY_INTERNET_SETTINGS))
            {
                if (key != null)
                {
                    proxy.defaultProxy = Convert.ToString(key.GetValue("ProxyServer", string.Empty));
                    proxy.isDefaultIEProxy = Convert.ToInt32(key.GetValue("ProxyEnable", 0)) == 1 && !StringUtils.IsEmpty(proxy.defaultProxy);
                }
            }
            return proxy;
        }

        public bool IsDefaultIEProxy
        {
            get { return isDefaultIEProxy; }
        }

        public string DefaultProxy
        {
            get { return defaultProxy; }
        }

        public bool AutoDetectSettings
        {
            set { autoDetect = value; }
        }

        /// <summary>
        /// The proxy for uri, or uri itself when it is reached directly.
        /// </summary>
        public Uri GetProxy(Uri uri)
        {
            IWebProxy proxy = autoDetect ? WebRequest.GetSystemWebProxy() : WebRequest.DefaultWebProxy;
            return proxy != null ? proxy.GetProxy(uri) : uri;
        }
    }
}
