/*
 * Agent options as one serializable object that bundles P2P, application and proxy settings, using
 * the agent subclasses AgentP2PData, AgentAppData and AgentNetProxyData. A lazily created static
 * Instance loads it through BaseOptions.GetInstance with SessionDataSurrogate. SaveOptions, ToJSON
 * and FromJSON serialize it with that same surrogate and the wellKnown type list. Importing JSON
 * copies the parsed values into the current object and then writes them straight to the options
 * file.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

namespace ObdaRa.Utils.Options
{
    [DataContract(Name = "Options")]
    public class RemoteOptions : BaseOptions, IRemoteOptions
    {
        private static RemoteOptions instance;
        /// <summary>
        /// The first read builds the object from the APP_OPTIONS setting with the listed known
        /// types. Later reads return the same object.
        /// </summary>
        public static RemoteOptions Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = BaseOptions.GetInstance<RemoteOptions, SessionDataSurrogate>(
                        (n) => { return new RemoteOptions(n); },
                        RallaLix.Model.Properties.Settings.Default.APP_OPTIONS,
                        new System.Type[] { typeof(RemoteOptions), typeof(BaseOptions), typeof(AgentAppData), typeof(AppData), typeof(AgentP2PData), typeof(NetProxyData), typeof(AgentNetProxyData) });
                }

                return instance;
            }
        }

        protected IP2PData p2pData;
        /// <summary>
        /// The getter casts, so a non-agent IP2PData assigned through the IRemoteOptions view makes
        /// this property throw InvalidCastException.
        /// </summary>
        [DataMember(Name = "P2POptions")]
        public IAgentP2PData P2POptions
        {
            get
            {
                return (IAgentP2PData)p2pData;
            }
            set
            {
                p2pData = value;
            }
        }

        /// <summary>
        /// Explicit view for IRemoteOptions callers. It reads and writes the same field with no
        /// cast.
        /// </summary>
        IP2PData IRemoteOptions.P2POptions
        {
            get { return p2pData; }
            set { p2pData = value; }
        }

        /// <summary>
        /// Hides the base AppOptions with the agent type. The getter casts, so appData must be an
        /// IAgentAppData.
        /// </summary>
        public new IAgentAppData AppOptions
        {
            get { return (IAgentAppData)appData; }
        }

        public RemoteOptions()
        {
            this.p2pData = new AgentP2PData();
            this.appData = new AgentAppData();
            this.proxyData = new AgentNetProxyData();
        }

        /// <summary>
        /// Replaces what the base XML constructor assigned with the agent parts, read from the same
        /// legacy node.
        /// </summary>
        public RemoteOptions(XmlNode doc)
            : base(doc)
        {
            this.p2pData = new AgentP2PData(doc);
            this.appData = new AgentAppData(doc);
            this.proxyData = new AgentNetProxyData(doc);
        }

        /// <summary>
        /// Clone writes into the existing parts, so this constructor creates the agent parts first.
        /// </summary>
        public RemoteOptions(RemoteOptions opt)
            : this()
        {
            Clone(opt);
        }

        /// <summary>
        /// The P2P part is copied first, and the base class handles the rest. data must implement
        /// IRemoteOptions.
        /// </summary>
        public override void Clone(IOptions data)
        {
            this.p2pData.Clone(((IRemoteOptions)data).P2POptions);
            base.Clone(data);
        }

        public override void CloneFromJson(IOptions data)
        {
            this.p2pData.CloneFromJson(((IRemoteOptions)data).P2POptions);
            base.CloneFromJson(data);
        }

        public override void SaveOptions()
        {
            // FileMode.Create creates the file, or truncates an existing one, before the new
            // content is written.
            using (FileStream stream = File.Open(optionsFilePath, FileMode.Create))
            {
                // Serialize instance of Options Class to the XML file
                StringUtils.XmlSerialize<RemoteOptions, SessionDataSurrogate>(stream, this, wellKnown);
            }
        }

        public override string ToJSON()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Serialize the ConnectionOptions to the stream.
                StringUtils.JsonSerialize<RemoteOptions, SessionDataSurrogate>(ms, this, wellKnown);

                using (StreamReader sr = new StreamReader(ms))
                {
                    // The serializer leaves the stream at its end, so the position is reset to 0
                    // before the text is read back.
                    ms.Position = 0;
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The parsed object is used only as a source. Its values are copied into this instance
        /// through CloneFromJson and then saved, so every successful import overwrites the options
        /// file.
        /// </summary>
        public override void FromJSON(string json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                RemoteOptions data = (RemoteOptions)StringUtils.JsonDeserialize<RemoteOptions, SessionDataSurrogate>(ms, wellKnown);

                CloneFromJson(data);

                SaveOptions();
            }
        }

        /// <summary>
        /// Fills any missing part with its agent default before subscribing to P2P changes, so the
        /// subscription never meets a null. base.Initialize runs last.
        /// </summary>
        protected override void Initialize(string filePath)
        {
            if (P2POptions == null) P2POptions = new AgentP2PData();
            if (AppOptions == null) appData = new AgentAppData();
            if (ProxyOptions == null) proxyData = new AgentNetProxyData();

            ((INotifyPropertyChanged)P2POptions).PropertyChanged += OnOptionsPropertyChanged;

            base.Initialize(filePath);
        }
    }
}
