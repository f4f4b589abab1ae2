/*
 * Holds application and network proxy settings as a data-contract object that is kept in an XML
 * file under the application data folder. Derived types load it through GetInstance. That method
 * passes an older "Settings" XML node to a factory delegate, or deserializes the contract format,
 * or falls back to a new instance, and then calls Initialize to record the file path and relay
 * property changes from both parts. SaveOptions writes the file, while ToJSON and FromJSON
 * exchange JSON text. The static wellKnown types set by GetInstance are used by every
 * serialization call here.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Text;

namespace RallaLix.Model.utils.Options
{
    [DataContract(Name = "Options")]
    public class BaseOptions : RootData, IOptions
    {
        private static BaseOptions instance;

        protected IAppData appData;
        protected INetProxyData proxyData;
        protected string optionsFilePath = string.Empty;

        [DataMember(Name = "NetworkOptions")]
        public virtual INetProxyData ProxyOptions
        {
            get
            {
                return this.proxyData;
            }
            set
            {
                this.proxyData = value;
            }
        }
        [DataMember(Name = "AppOptions")]
        public virtual IAppData AppOptions
        {
            get { return appData; }
            set { appData = value; }
        }

        /// <summary>
        /// Known types passed to each serializer call; it is null until GetInstance sets it, and
        /// every GetInstance call replaces it for all instances.
        /// </summary>
        protected static System.Type[] wellKnown;

        public BaseOptions()
            : base()
        {
            appData = new AppData();
            proxyData = new NetProxyData();
        }

        /// <summary>
        /// Both parts are read from the same XML node.
        /// </summary>
        public BaseOptions(XmlNode doc) : base()
        {
            appData = new AppData(doc);
            proxyData = new NetProxyData(doc);
        }

        /// <summary>
        /// Clone writes into the existing parts, so this constructor creates them first.
        /// </summary>
        public BaseOptions(BaseOptions opt)
            : this()
        {
            Clone(opt);
        }

        protected override void LegacyInitialize(XmlNode root)
        {
        }

        protected virtual void Initialize(string filePath)
        {
            this.optionsFilePath = filePath;
            // Data-contract deserialization does not run constructors, so a loaded instance can
            // reach this point with null parts.
            if (AppOptions == null)
            {
                appData = new AppData();
            }
            if (this.ProxyOptions == null)
            {
                proxyData = new NetProxyData();
            }
            ((INotifyPropertyChanged)AppOptions).PropertyChanged += this.OnOptionsPropertyChanged;
            ((INotifyPropertyChanged)ProxyOptions).PropertyChanged += this.OnOptionsPropertyChanged;
        }

        /// <summary>
        /// Values are copied into the existing part objects rather than replacing them, so the
        /// change handlers attached in Initialize stay attached.
        /// </summary>
        public virtual void Clone(IOptions data)
        {
            appData.Clone(data.AppOptions);
            proxyData.Clone(data.ProxyOptions);
        }

        public virtual void CloneFromJson(IOptions data)
        {
            appData.CloneFromJson(data.AppOptions);
            proxyData.CloneFromJson(data.ProxyOptions);
        }

        public virtual void SaveOptions()
        {
            // The path is empty until Initialize runs. FileMode.Create truncates any existing
            // file.
            using (FileStream fs = File.Open(optionsFilePath, FileMode.Create))
            {
                StringUtils.XmlSerialize<BaseOptions, EncodedStringSurrogate>(fs, this, wellKnown);
            }
        }

        public virtual string ToJSON()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                StringUtils.JsonSerialize<BaseOptions, EncodedStringSurrogate>(ms, this, wellKnown);
                using (StreamReader reader = new StreamReader(ms))
                {
                    // The serializer leaves the stream at its end, so without this rewind the
                    // reader would return an empty string.
                    ms.Position = 0;
                    return reader.ReadToEnd();
                }
            }
        }

        public virtual void FromJSON(string json)
        {
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)))
            {
                BaseOptions baseOptions = StringUtils.JsonDeserialize<BaseOptions, EncodedStringSurrogate>(ms, wellKnown);
                this.CloneFromJson(baseOptions);
                // Imported JSON is written to disk at once.
                this.SaveOptions();
            }
        }

        protected void OnOptionsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A child part's property name is raised unchanged as a change on this object.
            this.OnPropertyChanged(e.PropertyName);
        }

        protected static T GetInstance<T, T2>(Func<XmlNode, T> del, string optName, System.Type[] wellknown)
           where T : BaseOptions, new()
           where T2 : IDataContractSurrogate, new()
        {
            wellKnown = wellknown;
            T result = null;
            String optionsFilePath = Path.Combine(Configuration.Instance.ApplicationData, optName);
            if (File.Exists(optionsFilePath))
            {
                using (FileStream fs = File.Open(optionsFilePath, FileMode.Open))
                {
                    // An empty file is treated like a missing one and ends with a new T.
                    if (fs.Length > 0)
                    {
                        XmlNode node = null;
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, external DTDs and entities are not fetched while
                            // loading.
                            doc.XmlResolver = null;
                            doc.Load(fs);
                            // Only a root element named Settings matches. Any load failure leaves
                            // node null and falls through to contract deserialization.
                            node = doc.SelectSingleNode("Settings");
                        }
                        catch
                        {
                        }
                        if (node != null)
                        {
                            result = del(node);
                        }
                        else
                        {
                            // doc.Load has consumed the stream, so it must be rewound before the
                            // second parse.
                            fs.Position = 0;
                            result = StringUtils.XmlDeserialize<T, T2>(fs, wellKnown);
                        }
                    }
                }
            }
            if (result == null)
            {
                result = new T();
            }
            // Runs on every path, so the parts exist and change relaying is hooked up however the
            // instance was obtained.
            result.Initialize(optionsFilePath);
            return result;
        }
    }
}
