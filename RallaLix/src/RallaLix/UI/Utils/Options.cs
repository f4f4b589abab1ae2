/*
 * Application options that load as a lazily created singleton and push their proxy, P2P and
 * process-priority settings into the P2P client. Instance builds the object once through
 * BaseOptions.GetInstance, giving it a factory from an XmlNode, the APP_OPTIONS setting and a list
 * of types, and caches the result in a static field. SetProxyOptions detects proxy settings and
 * sets the proxy type, host, port and optional credentials on P2PClientManager.
 * SetApplicationOptions copies the P2P options onto the running client and sets the process
 * priority. Both methods log and swallow any exception, so settings applied before a failure stay
 * in effect.
 */
using System.Xml;
using ObdaRa.Utils.Options;
using p2pclient;
using RallaLix.Model.utils.Options;
using System;
using RallaLix.Model.utils;
using ObmeRen = RallaLix.LeafClientApp;

namespace RallaLix.UI.Utils
{
    public class Options : RemoteOptions, IAgentOptions, IOptions
    {
        /// <summary>
        /// The first read creates the object and later reads return the cached one; the type array
        /// is passed to the loader alongside the factory that builds an Options from an XmlNode.
        /// </summary>
        public static Options Instance
        {
            get
            {
                if (instance == null)
                    instance = BaseOptions.GetInstance<Options, SessionDataSurrogate>(
                        (XmlNode n) => { return new Options(n); },
                        RallaLix.Model.Properties.Settings.Default.APP_OPTIONS,                        
                        new Type[] { typeof(Options), typeof(RemoteOptions), typeof(BaseOptions),
                        typeof(AgentAppData), typeof(AppData), typeof(AgentP2PData), typeof(NetProxyData), typeof(AgentNetProxyData) });
                return instance;
            }
        }

        public Options()
        {
        }

        public Options(XmlNode doc) : base(doc)
        {
        }

        public Options(Options opt)
            : base(opt)
        {
        }

        /// <summary>
        /// Order matters: the type is reset to 0, then SOCKS5 and then SOCKS4 are applied, so when
        /// both SOCKS pairs are complete the SOCKS4 values overwrite SOCKS5. HTTP or HTTPS is used
        /// only when all four SOCKS fields are empty.
        /// </summary>
        public void SetProxyOptions()
        {
            try
            {
                ((BaseOptions)this).ProxyOptions.DetectProxySettings();
                // Detection has just filled AutoProxy, which is read below. The type is reset to 0
                // so that a type set by an earlier call does not persist when no branch below
                // matches.
                P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_TYPE, 0);

                // SOCKS5 applies only when address and port are both non-empty, so the port's own
                // empty check inside is always true here. A non-numeric port makes Convert.ToInt32
                // throw and ends the method in the catch.
                if (((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyAddress != string.Empty && ((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyPort != string.Empty)
                {
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_TYPE, P2PClientManager.PROXY_TYPE_SOCK5);
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_HOST, ((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyAddress);
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_PORT, ((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyPort) : 0);
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_TYPE, P2PClientManager.PROXY_TYPE_SOCK5)");
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_HOST, {0})", ((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyAddress);
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_PORT, {0})", ((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyPort) : 0);
                }
                // Runs after the SOCKS5 block, so a complete SOCKS4 pair replaces the SOCKS5 type,
                // host and port already set.
                if (((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyAddress != string.Empty && ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyPort != string.Empty)
                {
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_TYPE, P2PClientManager.PROXY_TYPE_SOCK4);
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_HOST, ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyAddress);
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_PORT, ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyPort) : 0);
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_TYPE, P2PClientManager.PROXY_TYPE_SOCK4)");
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_HOST, {0})", ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyAddress);
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_PORT, {0})", ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyPort) : 0);
                }

                if ((((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyAddress != string.Empty && ((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyPort != string.Empty) ||
                    (((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress != string.Empty && ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyPort != string.Empty))
                {
                    // Requires all four SOCKS fields to be empty. If a SOCKS address is filled but
                    // its port is not, neither the SOCKS blocks above nor this one applies, and
                    // the type stays 0.
                    if (((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyAddress == string.Empty && ((BaseOptions)this).ProxyOptions.AutoProxy.Socks5ProxyPort == string.Empty &&
                        ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyAddress == string.Empty && ((BaseOptions)this).ProxyOptions.AutoProxy.Socks4ProxyPort == string.Empty)
                    {
                        P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_TYPE, P2PClientManager.PROXY_TYPE_HTTP);
                        // The HTTP address wins over HTTPS whenever it is non-empty, and the port
                        // follows the chosen address. Example: an empty HTTP address with an HTTPS
                        // address and port 8080 gives the HTTPS host and 8080. An HTTP address
                        // with an empty HTTP port, plus a full HTTPS pair, gives the HTTP host and
                        // port 0.
                        P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_HOST, ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress != string.Empty ? ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress : ((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyAddress);
                        P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_PORT, ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress != string.Empty ? ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyPort) : 0 : ((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyPort) : 0);
                        Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_TYPE, P2PClientManager.PROXY_TYPE_HTTP)");
                        Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_HOST, {0})", ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress != string.Empty ? ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress : ((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyAddress);
                        Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_PORT, {0})", ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyAddress != string.Empty ? ((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.HttpProxyPort) : 0 : ((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyPort != string.Empty ? Convert.ToInt32(((BaseOptions)this).ProxyOptions.AutoProxy.HttpsProxyPort) : 0);
                    }
                }
                // Credentials are sent only when EnableProxyAccount is set; the log writes a mask
                // instead of the password.
                if (((BaseOptions)this).ProxyOptions.EnableProxyAccount)
                {
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_USER, ((BaseOptions)this).ProxyOptions.ProxyUser);
                    P2PClientManager.SetParam(P2PClientManager.PARAM_PROXY_PASSWORD, ((BaseOptions)this).ProxyOptions.ProxyPassword);
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_USER, {0})", ((BaseOptions)this).ProxyOptions.ProxyUser);
                    Configuration.ToConsole("SetParam(P2PClientManager.PARAM_PROXY_PASSWORD, {0})", "********");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed port, is logged by message only; parameters
                // already set stay in place.
                Configuration.ToConsole(ex.Message);
            }
        }

        /// <summary>
        /// Copies the P2P options onto the running P2P client in order. An exception in any
        /// conversion or call logs its message and skips every later setting, including the
        /// priority.
        /// </summary>
        public void SetApplicationOptions()
        {
            try
            {
                // The firewall name is set only for the exact, case-sensitive make Actiontec; for
                // any other make this call is skipped.
                if (((IAgentP2PData)P2POptions).Make == "Actiontec")
                {
                    ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_FW_NAME, P2PClientManager.FIREWALL_ACTIONTEC);
                }
                ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_FW_MODEL, ((IAgentP2PData)P2POptions).Model);
                ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_FW_NUM, Convert.ToInt32(((IAgentP2PData)P2POptions).FireWallNum));
                ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_NUM_CONNECTION_TRIES, Convert.ToInt32(((IAgentP2PData)P2POptions).RetriesNum));
                ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_RESCAN_DEVS, Convert.ToInt32(((IAgentP2PData)P2POptions).EnableRescanDevLst));
                ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_REUSE_CONNECTION_METHOD, Convert.ToInt32(((IAgentP2PData)P2POptions).EnableReuseConn));
                // With forwarding off, the forward port is sent as -1 instead of the configured
                // Port.
                if (((IAgentP2PData)P2POptions).PortFrwrd == true)
                {
                    ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_FWD_PORT, Convert.ToInt32(((IAgentP2PData)P2POptions).Port));
                }
                else
                {
                    ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_FWD_PORT, -1);
                }
                ObmeRen.P2PManager.P2PClient.SetP2PParam(P2PClientManager.P2PPARAM_ENCRYPTION, Convert.ToInt32(((IAgentP2PData)P2POptions).Encryption));
                // Priority comes from the application options, not from P2POptions; SetPriority
                // accepts only four exact names.
                SetPriority(((IAgentAppData)((BaseOptions)this).AppOptions).Priority);
                // The firewall number and retry count are also set on the static P2PClientManager,
                // in addition to the per-client values set above.
                P2PClientManager.SetParam(P2PClientManager.P2PPARAM_FW_NUM, Convert.ToInt32(((IAgentP2PData)P2POptions).FireWallNum));
                P2PClientManager.SetParam(P2PClientManager.P2PPARAM_NUM_CONNECTION_TRIES, Convert.ToInt32(((IAgentP2PData)P2POptions).RetriesNum));
            }
            catch (Exception ex)
            {
                Configuration.ToConsole(ex.Message);
            }
        }

        /// <summary>
        /// Matches the four names exactly and case-sensitively; any other value, including null,
        /// leaves the process priority unchanged. Errors raised when the runtime refuses the
        /// priority change are ignored.
        /// </summary>
        private void SetPriority(string val)
        {
            try
            {
                if (val == "Idle")
                {
                    System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.Idle;
                }
                if (val == "Normal")
                {
                    System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.Normal;
                }
                if (val == "High")
                {
                    System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.High;
                }
                if (val == "RealTime")
                {
                    System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.RealTime;
                }
            }
            catch
            {
            }
        }        

        /// <summary>
        /// Cache behind Instance; null until the first read.
        /// </summary>
        static Options instance;
        static Func<XmlNode, Options> ai; 
    }
}
