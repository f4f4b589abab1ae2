/*
 * Agent version of the network proxy settings. Its only logic of its own is LegacyInitialize,
 * which fills the base proxy fields from the LeafUserRegistry behind
 * Configuration.Instance.BriroTec. Those fields are the auto-detect and manual flags, the proxy
 * account, and the manual proxy address and port for each protocol. Cloning and disposal are left
 * to NetProxyData.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

using NorvaLor;

namespace ObdaRa.Utils.Options
{
    [DataContract(Name = "NetworkSettings")]
    public class AgentNetProxyData : NetProxyData, IAgentNetProxyData
    {
        public AgentNetProxyData()
            : base() { }

        public AgentNetProxyData(XmlNode root)
            : base(root) { }

        /// <summary>
        /// Does not chain to this(), so the base parameterless constructor runs implicitly before
        /// Clone copies data in.
        /// </summary>
        public AgentNetProxyData(INetProxyData data)
        {
            Clone(data);
        }

        /// <summary>
        /// Reads nothing from the XML node; root only has to be non-null. The outer catch swallows
        /// any failure. Fields assigned before the failing step keep their new values, and the rest
        /// keep their defaults.
        /// </summary>
        protected override void LegacyInitialize(XmlNode root)
        {
            if (root != null)
            {
                try
                {
                    autodetectproxy = ((LeafUserRegistry)Configuration.Instance.BriroTec).AutoDetectProxy;
                    manuallyproxy = ((LeafUserRegistry)Configuration.Instance.BriroTec).ManuallyProxy;
                    enableproxyact = ((LeafUserRegistry)Configuration.Instance.BriroTec).EnableProxyAccount;
                    if (enableproxyact)
                    {
                        try
                        {
                            // The stored account decrypts to a user:password pair, and the user
                            // and password are taken in separate try blocks. "name:secret" gives
                            // "name" and "secret". A value with no colon gives the name and an
                            // empty password, because index 1 then throws. A password that
                            // contains a colon keeps only the text up to that colon.
                            proxyuser = Crypt.Decrypt_Symmetric(((LeafUserRegistry)Configuration.Instance.BriroTec).ProxyAccount, Configuration.CryptPswd).Split(':')[0];
                        }
                        catch
                        {
                            proxyuser = String.Empty;
                        }
                        try
                        {
                            proxypswrd = Crypt.Decrypt_Symmetric(((LeafUserRegistry)Configuration.Instance.BriroTec).ProxyAccount, Configuration.CryptPswd).Split(':')[1];
                        }
                        catch
                        {
                            proxypswrd = String.Empty;
                        }
                    }
                    if (manuallyproxy)
                    {
                        // Each ParseProxyUrl result is used as address at index 0 and port at
                        // index 1, for the proxy type passed in.
                        manualProxy.HttpProxyPort = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Http)[1];
                        manualProxy.HttpProxyAddress = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Http)[0];
                        manualProxy.HttpsProxyPort = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Https)[1];
                        manualProxy.HttpsProxyAddress = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Https)[0];
                        manualProxy.Socks4ProxyPort = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Socks4)[1];
                        manualProxy.Socks4ProxyAddress = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Socks4)[0];
                        manualProxy.Socks5ProxyPort = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Socks5)[1];
                        manualProxy.Socks5ProxyAddress = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Socks5)[0];
                        // When the settings name neither a SOCKS4 nor a SOCKS5 proxy, a generic
                        // SOCKS entry is stored in the SOCKS4 fields.
                        if (String.IsNullOrEmpty(manualProxy.Socks4ProxyAddress) && String.IsNullOrEmpty(manualProxy.Socks5ProxyAddress))
                        {
                            manualProxy.Socks4ProxyPort = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Socks)[1];
                            manualProxy.Socks4ProxyAddress = ParseProxyUrl(((LeafUserRegistry)Configuration.Instance.BriroTec).UserProxySettings, ProxyType.Socks)[0];
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public override void Clone(INetProxyData data)
        {
            base.Clone(data);
        }

        /// <summary>
        /// Goes through base.Clone, so JSON data is copied exactly as a normal clone is.
        /// </summary>
        public override void CloneFromJson(INetProxyData data)
        {
            base.Clone(data);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
