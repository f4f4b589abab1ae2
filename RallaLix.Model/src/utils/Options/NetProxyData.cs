/*
 * Keeps the application's proxy settings: a manually entered proxy set, a set detected from
 * Internet Explorer settings, flags that choose between them, and optional account credentials.
 * Proxy text in the "http=host:port;https=host:port;socks4=..." form is split by ParseProxyUrl
 * into an address and port for each protocol. This happens when the manual string is assigned,
 * when another instance is cloned, and when detected settings are read. Every constructor and
 * deserialization calls Initialize, which subscribes to manual proxy changes and runs
 * DetectProxySettings. One test decides whether detection runs and whether AutoProxy and WebProxy
 * use detected or manual proxies: autodetect on, with manual entry off or the manual set empty.
 */
namespace RallaLix.Model.utils.Options
{
    using System;
    using System.ComponentModel;
    using System.Xml;
    using System.Net;
    using System.Runtime.Serialization;
    using Properties;

    /// <summary>
    /// Network setting class
    /// </summary>
    [DataContract(Name = "NetworkSettings")]
    public class NetProxyData : RootData, INetProxyData
    {
        #region Members

        /// <summary>
        /// Proxies
        /// </summary>
        protected Proxies manualProxy = new Proxies();

        /// <summary>
        /// Proxies
        /// </summary>
        protected Proxies autoProxy = new Proxies();

        /// <summary>
        /// Proxy user name
        /// </summary>
        protected string proxyuser = string.Empty;

        /// <summary>
        /// Proxy pasword
        /// </summary>
        protected string proxypswrd = string.Empty;

        /// <summary>
        /// Auto detect proxy using IE proxy detection 
        /// </summary>
        protected bool autodetectproxy = false;

        /// <summary>
        /// Activate specific account for proxy access
        /// </summary>
        protected bool enableproxyact = false;

        /// <summary>
        /// Enter proxy address manually
        /// </summary>
        protected bool manuallyproxy = false;

        #endregion
        #region Constructors
        /// <summary>
        /// Default constructor that initializes the data
        /// </summary>
        public NetProxyData()
        {
            this.Initialize();
        }

        /// <summary>
        /// Constructor that takes an XML node
        /// </summary>
        /// <param name="root">The XML node</param>
        public NetProxyData(XmlNode root)
            : base(root)
        {
            // The body runs after the base constructor has handled the node, so detection in
            // Initialize sees whatever flag values that step left.
            this.Initialize();
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="data">The data to copy</param>
        public NetProxyData(NetProxyData data)
        {
            // Clone runs before Initialize so detection uses the copied flags. Manual proxy
            // changes made during Clone are not forwarded, because the change handler is only
            // subscribed afterwards.
            this.Clone(data);
            this.Initialize();
        }
        #endregion

        #region Legacy Implementation
        /// <summary>
        /// Load the legacy data.
        /// </summary>
        /// <param name="root">Root XML node for general options</param>
        protected override void LegacyInitialize(XmlNode root)
        {
        }
        #endregion

        #region INetProxyData Members

        /// <summary>
        /// Clone 
        /// </summary>
        /// <param name="data">The data to copy</param>
        public virtual void Clone(INetProxyData data)
        {
            // Flags and credentials are copied through the property setters, so each value that
            // differs raises a change notification.
            this.ProxyUser = data.ProxyUser;
            this.ProxyPassword = data.ProxyPassword;
            this.AutodetectProxy = data.AutodetectProxy;
            this.EnableProxyAccount = data.EnableProxyAccount;
            this.ManuallyDetectProxy = data.ManuallyDetectProxy;
            // Manual proxies are copied through the other object's text form, parsed once per
            // protocol; element 1 is the port and element 0 the address, and a protocol missing
            // from the text gets empty strings.
            this.manualProxy.HttpProxyPort = this.ParseProxyUrl(data.ToString, ProxyType.Http)[1];
            this.manualProxy.HttpProxyAddress = this.ParseProxyUrl(data.ToString, ProxyType.Http)[0];
            this.manualProxy.HttpsProxyPort = this.ParseProxyUrl(data.ToString, ProxyType.Https)[1];
            this.manualProxy.HttpsProxyAddress = this.ParseProxyUrl(data.ToString, ProxyType.Https)[0];
            this.manualProxy.Socks4ProxyPort = this.ParseProxyUrl(data.ToString, ProxyType.Socks4)[1];
            this.manualProxy.Socks4ProxyAddress = this.ParseProxyUrl(data.ToString, ProxyType.Socks4)[0];
            this.manualProxy.Socks5ProxyPort = this.ParseProxyUrl(data.ToString, ProxyType.Socks5)[1];
            this.manualProxy.Socks5ProxyAddress = this.ParseProxyUrl(data.ToString, ProxyType.Socks5)[0];

            // A generic socks= entry is used only when neither socks4= nor socks5= was found, and
            // it fills the SOCKS4 slot; for example "socks=host:1080" gives address host and port
            // 1080.
            if (String.IsNullOrEmpty(this.manualProxy.Socks4ProxyAddress) && String.IsNullOrEmpty(this.manualProxy.Socks5ProxyAddress))
            {
                this.manualProxy.Socks4ProxyPort = this.ParseProxyUrl(data.ToString, ProxyType.Socks)[1];
                this.manualProxy.Socks4ProxyAddress = this.ParseProxyUrl(data.ToString, ProxyType.Socks)[0];
            }
            
        }

        public virtual void CloneFromJson(INetProxyData data)
        {
            // Delegates wholly to Clone, so this data goes through the same text parsing.
            this.Clone(data);
        }

        /// <summary>
        /// Detect system proxy settings
        /// </summary>
        public void DetectProxySettings()
        {
            Configuration.ToConsole("NetProxyData.DetectProxySettings. In");
        
            try
            {
                // Detection runs only when autodetect is on and either manual entry is off or no
                // manual proxy is set; AutoProxy and WebProxy apply the same test when choosing
                // which set to return.
                if ((this.autodetectproxy && !this.manuallyproxy) || (this.autodetectproxy && this.manuallyproxy && this.manualProxy.IsEmpty()))
                {
                     // Earlier detected values are cleared first, so protocols absent from the new
                     // result end up empty rather than keeping stale values.
                     this.autoProxy.ResetProxySettings();
                    
                    AutomaticProxy pr = AutomaticProxy.GetProxyFromIESettings();
                    // When Internet Explorer reports an explicit proxy string, it is parsed
                    // exactly like the manual text, including the generic SOCKS fallback.
                    if (pr.IsDefaultIEProxy)
                    {
                        Configuration.ToConsole("NetProxyData.DetectProxySettings.IsDefaultIEProxy In");

                        this.autoProxy.HttpProxyPort = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Http)[1];
                        this.autoProxy.HttpProxyAddress = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Http)[0];
                        this.autoProxy.HttpsProxyPort = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Https)[1];
                        this.autoProxy.HttpsProxyAddress = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Https)[0];
                        this.autoProxy.Socks4ProxyPort = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Socks4)[1];
                        this.autoProxy.Socks4ProxyAddress = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Socks4)[0];
                        this.autoProxy.Socks5ProxyPort = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Socks5)[1];
                        this.autoProxy.Socks5ProxyAddress = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Socks5)[0];

                        if (String.IsNullOrEmpty(this.autoProxy.Socks4ProxyAddress) && String.IsNullOrEmpty(this.autoProxy.Socks5ProxyAddress))
                        {
                            this.autoProxy.Socks4ProxyPort = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Socks)[1];
                            this.autoProxy.Socks4ProxyAddress = this.ParseProxyUrl(pr.DefaultProxy, ProxyType.Socks)[0];
                        }
            

                        Configuration.ToConsole("NetProxyData.DetectProxySettings.IsDefaultIEProxy Out");
                    }
                    else
                    {
                        Configuration.ToConsole("!NetProxyData.DetectProxySettings.IsDefaultIEProxy In");

                        // Otherwise automatic detection is switched on and asked which proxy
                        // applies to the main application link.
                        pr.AutoDetectSettings = true;
                        Uri uri = pr.GetProxy(new Uri(RallaLix.Model.Properties.Settings.Default.LINK_MAIN_APP));
                        if (RallaLix.Model.Properties.Settings.Default.LINK_MAIN_APP.IndexOf(uri.Host) == -1)
                        {
                            // Is the uri using an http prototol
                            if (uri.Scheme == "http")
                            {
                                this.autoProxy.HttpProxyPort = uri.Port.ToString();
                                this.autoProxy.HttpProxyAddress = uri.Host;
                            }
                            // Is the uri using an https prototol
                            if (uri.Scheme == "https")
                            {
                                this.autoProxy.HttpsProxyPort = uri.Port.ToString();
                                this.autoProxy.HttpsProxyAddress = uri.Host;
                            }
                            // Is the uri using SOCKS v4 prototol
                            if (uri.Scheme == "socks" || uri.Scheme == "socks4")
                            {
                                this.autoProxy.Socks4ProxyPort = uri.Port.ToString();
                                this.autoProxy.Socks4ProxyAddress = uri.Host;
                            }
                            // Is the uri using SOCKS v5 prototol 
                            if (uri.Scheme == "socks5")
                            {
                                this.autoProxy.Socks5ProxyPort = uri.Port.ToString();
                                this.autoProxy.Socks5ProxyAddress = uri.Host;
                            }
                        }

                        Configuration.ToConsole("!NetProxyData.DetectProxySettings.IsDefaultIEProxy Out");
                    }
                }
            }
            finally
            {
                // The exit is logged even when detection throws; the exception itself still
                // propagates to the caller.
                Configuration.ToConsole("NetProxyData.DetectProxySettings. Out");
            }
        }
        #endregion

        private void Initialize()
        {
            // DataContract deserialization creates the object without running constructors or
            // field initializers, so both containers can be null when this is reached from
            // DeserializationInitializer.
            if (this.manualProxy == null)
            {
                this.manualProxy = new Proxies();
            }
            if (this.autoProxy == null)
            {
                this.autoProxy = new Proxies();
            }
            // Manual proxy property changes are re-raised as this object's own changes. Each
            // construction path calls Initialize once, so one subscription is made per object.
            this.manualProxy.PropertyChanged += new PropertyChangedEventHandler(this.ProxyPropertyChanged);

            // Automatically set properties for proxy server to connect to the application
            this.DetectProxySettings();
        }

        /// <summary>
        /// Finds the entry for one protocol and splits it on ':', so element 0 is the address and
        /// element 1 the port. An empty string, no matching entry, or any exception gives two empty
        /// strings; a null url throws inside the try and also ends there.
        /// </summary>
        protected string[] ParseProxyUrl(string url, ProxyType type)
        {
            try
            {
                if (url == String.Empty)
                    return new string[] { String.Empty, String.Empty };

                // In a semicolon list, items without ':' are skipped. For example,
                // "http=proxy:8080;https=sec:443" asked for Https passes the first item and
                // returns ["sec","443"]; "https=" never matches "http=", and "socks4=" never
                // matches "socks=".
                if (url.IndexOf(';') != -1)
                {
                    string[] arr = url.Split(new char[] { ';' });
                    foreach (string item in arr)
                    {
                        if (item.IndexOf(':') == -1)
                            continue;
                        if (type == ProxyType.Http && item.IndexOf("http=") > -1)
                            return item.Replace("http=", String.Empty).Split(new char[] { ':' });
                        else if (ProxyType.Https == type && item.IndexOf("https=") > -1)
                            return item.Replace("https=", String.Empty).Split(new char[] { ':' });
                        else if (ProxyType.Socks4 == type && item.IndexOf("socks4=") > -1)
                            return item.Replace("socks4=", String.Empty).Split(new char[] { ':' });
                        else if (ProxyType.Socks5 == type && item.IndexOf("socks5=") > -1)
                            return item.Replace("socks5=", String.Empty).Split(new char[] { ':' });
                        else if (ProxyType.Socks == type && item.IndexOf("socks=") > -1)
                            return item.Replace("socks=", String.Empty).Split(new char[] { ':' });

                    }
                }
                else
                {
                    // A single entry must carry the prefix of the requested type. A bare
                    // "host:port" with no prefix is returned only for Http: "proxy:8080" gives
                    // ["proxy","8080"] for Http and empty strings for every other type.
                    if ((url.IndexOf(':') != -1) && (url.IndexOf("http=") != -1) && (type == ProxyType.Http))
                        return url.Replace("http=", String.Empty).Split(new char[] { ':' });
                    else if ((url.IndexOf(':') != -1) && (url.IndexOf("https=") != -1) && (ProxyType.Https == type))
                        return url.Replace("https=", String.Empty).Split(new char[] { ':' });
                    else if ((url.IndexOf(':') != -1) && (url.IndexOf("socks4=") != -1) && (ProxyType.Socks4 == type))
                        return url.Replace("socks4=", String.Empty).Split(new char[] { ':' });
                    else if ((url.IndexOf(':') != -1) && (url.IndexOf("socks5=") != -1) && (ProxyType.Socks5 == type))
                        return url.Replace("socks5=", String.Empty).Split(new char[] { ':' });
                    else if ((url.IndexOf(':') != -1) && (url.IndexOf("socks=") != -1) && (ProxyType.Socks == type))
                        return url.Replace("socks=", String.Empty).Split(new char[] { ':' });
                    else if ((url.IndexOf(':') != -1) && (type == ProxyType.Http) && url.IndexOf("http=") == -1 && url.IndexOf("https=") == -1  && url.IndexOf("socks") == -1)
                        return url.Split(new char[] { ':' });
                }

                return new string[] { String.Empty, String.Empty };
            }
            catch
            {
                return new string[] { String.Empty, String.Empty };
            }
        }

        #region Data Serialization
        /// <summary>
        /// This runs before member values are read, so all flags are still false and detection does
        /// nothing here. Its effect is to recreate the containers and the manual proxy
        /// subscription.
        /// </summary>
        [OnDeserializing]
        private void DeserializationInitializer(StreamingContext ctx)
        {
            this.Initialize();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Proxy address
        /// </summary>
        [DataMember(Name = "Proxies")]
        public virtual string ToString
        {
            get
            {
                // Only the manual proxies are formatted; this text is what gets serialized under
                // the name "Proxies".
                return this.manualProxy.ToString();
            }
            set
            {
                // Assigning text replaces every protocol slot of the manual set, emptying those
                // absent from the text, with the same SOCKS fallback as Clone.
                this.manualProxy.HttpProxyPort = this.ParseProxyUrl(value, ProxyType.Http)[1];
                this.manualProxy.HttpProxyAddress = this.ParseProxyUrl(value, ProxyType.Http)[0];
                this.manualProxy.HttpsProxyPort = this.ParseProxyUrl(value, ProxyType.Https)[1];
                this.manualProxy.HttpsProxyAddress = this.ParseProxyUrl(value, ProxyType.Https)[0];
                this.manualProxy.Socks4ProxyPort = this.ParseProxyUrl(value, ProxyType.Socks4)[1];
                this.manualProxy.Socks4ProxyAddress = this.ParseProxyUrl(value, ProxyType.Socks4)[0];
                this.manualProxy.Socks5ProxyPort = this.ParseProxyUrl(value, ProxyType.Socks5)[1];
                this.manualProxy.Socks5ProxyAddress = this.ParseProxyUrl(value, ProxyType.Socks5)[0];

                if (String.IsNullOrEmpty(this.manualProxy.Socks4ProxyAddress) && String.IsNullOrEmpty(this.manualProxy.Socks5ProxyAddress))
                {
                    this.manualProxy.Socks4ProxyPort = this.ParseProxyUrl(value, ProxyType.Socks)[1];
                    this.manualProxy.Socks4ProxyAddress = this.ParseProxyUrl(value, ProxyType.Socks)[0];
                }
            }
        }

        /// <summary>
        /// User name
        /// </summary>
        [DataMember]
        public virtual string ProxyUser
        {
            get { return this.proxyuser; }
            set
            {
                // Notification is raised only when the value actually changes, so reassigning the
                // same value is silent; the other setters below follow the same pattern.
                if (this.proxyuser != value)
                {
                    this.proxyuser = value;
                    this.OnPropertyChanged("ProxyUser");
                }
            }
        }

        /// <summary>
        /// Proxy pasword
        /// </summary>
        [DataMember]
        public virtual string ProxyPassword
        {
            get { return this.proxypswrd; }
            set
            {

                if (this.proxypswrd != value)
                {
                    this.proxypswrd = value;
                    this.OnPropertyChanged("ProxyPassword");
                }

            }
        }

        /// <summary>
        /// Auto detect proxy using IE proxy detection
        /// </summary>
        [DataMember]
        public virtual bool AutodetectProxy
        {
            get { return this.autodetectproxy; }
            set
            {
                if (this.autodetectproxy != value)
                {
                    this.autodetectproxy = value;
                    this.OnPropertyChanged("AutodetectProxy");
                }
            }
        }

        /// <summary>
        /// Activate specific account for proxy access
        /// </summary>
        [DataMember]
        public virtual bool EnableProxyAccount
        {
            get { return this.enableproxyact; }
            set
            {
                if (this.enableproxyact != value)
                {
                    this.enableproxyact = value;
                    this.OnPropertyChanged("EnableProxyAccount");
                }
            }
        }

        /// <summary>
        /// Enter proxy address manually
        /// </summary>
        [DataMember]
        public virtual bool ManuallyDetectProxy
        {
            get { return this.manuallyproxy; }
            set
            {
                if (this.manuallyproxy != value)
                {
                    this.manuallyproxy = value;
                    this.OnPropertyChanged("ManuallyDetectProxy");
                }
            }
        }

        /// <summary>
        /// Gets the manual Proxy 
        /// </summary>
        public Proxies ManualProxy
        {
            get { return manualProxy; }
        }
        
        /// <summary>
        /// Gets the auto detected proxy method(windows/manual) which is correct one based on internal option
        /// </summary>
        public Proxies AutoProxy
        {
            get { 
                
                // Returns the detected set under the same test as DetectProxySettings and the
                // manual set otherwise. For example, autodetect on, manual on and a non-empty
                // manual set gives the manual proxies.
                Proxies newValue = null;

                //  IF you select not specific options - use auto proxy, detected in the system
                if ((autodetectproxy && !manuallyproxy) || 
                   (autodetectproxy && manuallyproxy && manualProxy.IsEmpty()))
                    newValue = autoProxy;
                else
                    newValue = manualProxy;
                
                return newValue; 
            }
        }

        /// <summary>
        /// Exposes the web proxy setting using current information
        /// </summary>
        public IWebProxy WebProxy
        {
            get
            {
                // Makes the same choice as AutoProxy; the credential passed along is null unless
                // EnableProxyAccount is set.
                IWebProxy webProxyValue = null;

                //  IF you select not specific options - use auto proxy, detected in the system
                if ((autodetectproxy && !manuallyproxy) ||
                   (autodetectproxy && manuallyproxy && manualProxy.IsEmpty()))
                    webProxyValue = autoProxy.GetWebProxy(this.NetworkCredential);
                else
                    webProxyValue = manualProxy.GetWebProxy(this.NetworkCredential);

                return webProxyValue;
            }

        }

        /// <summary>
        /// Exposes the network credential of proxy, if EnableProxyAccount true
        /// </summary>
        public NetworkCredential NetworkCredential
        {
            get
            {
                // A new credential is built on each call from the current user name and password,
                // so later edits are picked up without caching.
                if (this.EnableProxyAccount)
                {
                    return (new NetworkCredential(this.ProxyUser, this.ProxyPassword));
                }
                return null;
                
            }
        }

        /// <summary>
        /// Track proxy property changes
        /// </summary>
        private void ProxyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is forwarded unchanged, so listeners on this object see the names
            // raised by the manual proxy container.
            this.OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Clean the data and free the resources
        /// </summary>
        public override void Dispose()
        {
            // Both proxy sets are reset, and the fields are written directly so that no change
            // notifications are raised; the base cleanup then runs last.
            manualProxy.ResetProxySettings();
            autoProxy.ResetProxySettings();

            proxyuser = String.Empty;
            proxypswrd = String.Empty;
            autodetectproxy = false;
            enableproxyact = false;
            manuallyproxy = false;

            base.Dispose();
        }
        #endregion

    }
}
