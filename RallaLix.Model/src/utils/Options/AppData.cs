/*
 * Holds the application's user settings as a data contract and supplies surrogates that control
 * how EncodedString values are written and read. AppData keeps each setting in a protected field
 * and raises OnPropertyChanged through its setters only when a value actually changes. The
 * drop-folder setting falls back to a per-user default path, and AutoStartApp reads and writes
 * Configuration.AutoRun rather than a field of its own. EncodedStringSurrogate reduces any
 * EncodedString subtype to a plain EncodedString, and the JSON variant also URL-encodes the Data
 * text on write and decodes it on read.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using RallaLix.Model.utils.Options;
using System.IO;
using System.Reflection;
using System.CodeDom;
using System.Web;
using NorvaLor;
using DomainBase = RallaLix.Model.utils;
namespace RallaLix.Model.utils.Options
{
    /// <summary>
    /// The contract name is ApplicationSettings, so serialized data uses that name instead of the
    /// class name.
    /// </summary>
    [DataContract(Name="ApplicationSettings")]

    public class AppData : RootData, IAppData
    {
        #region Properties

        protected static string defaultReadyDropFolder = string.Empty;

        protected bool enableLogFile;

        static AppData()
        {
            // The static constructor runs before any instance is created, so each new instance's
            // readyDropFolder starts from this path under the user profile rather than from the
            // empty initializer.
            defaultReadyDropFolder = Path.Combine(DomainBase.Configuration.GetSpecialFolderPath(CSIDL.CSIDL_PROFILE), Resources.READY_SYNC_FOLDERS);
        }
        protected bool enableNotificatioin = true;

        protected string readyDropFolder = defaultReadyDropFolder;

        protected string downloadVersion =string.Empty;


        #endregion

        #region Methods

        public AppData() { }
        public AppData(XmlNode root) : base(root) { }

        public AppData(IAppData data) : this()
        {
            Clone(data);
        }

        protected override void LegacyInitialize(XmlNode root)
        {
            //nothing to do, no changes to xml
        }

        /// <summary>
        /// Assigns through the property setters, so change notifications fire and an empty
        /// ReadyDropFolder falls back to the default. Copying AutoStartApp writes the shared
        /// Configuration.AutoRun value.
        /// </summary>
        public virtual void Clone(IAppData data)
        {
            EnableLogFile = data.EnableLogFile;
            EnableNotification = data.EnableNotification;
            ReadyDropFolder   = data.ReadyDropFolder;
            AutoStartApp = data.AutoStartApp;
            DownloadVersion =data.DownloadVersion;

        }

        /// <summary>
        /// Copies the same five settings in the same way as Clone.
        /// </summary>
        public virtual void CloneFromJson(IAppData data)
        {
            EnableLogFile = data.EnableLogFile;
            EnableNotification = data.EnableNotification;
            ReadyDropFolder = data.ReadyDropFolder;
            AutoStartApp = data.AutoStartApp;
            DownloadVersion = data.DownloadVersion;

        }

        #endregion

        #region Properties

        [DataMember()]
        public virtual bool EnableLogFile
        {
            get
            {
                return enableLogFile;
            }
            set
            {
                if (this.enableLogFile != value)
                {
                    this.enableLogFile = value;
                    OnPropertyChanged("EnableLogFile");
                }
            }
        }

        [DataMember()]
        public virtual bool EnableNotification
        {
            get
            {
                return enableNotificatioin;
            }
            set
            {
                if (this.enableNotificatioin != value)
                {
                    this.enableNotificatioin = value;
                    OnPropertyChanged("EnableNotification");
                }
            }
        }

        [DataMember(Name="ReadyDropFolderPath")]
        public virtual string ReadyDropFolder
        {
            get
            {
                return readyDropFolder;
            }
            set
            {

                // A non-empty value that differs from the current one is stored and reported,
                // while a non-empty value equal to the current one does nothing.
                if (!string.IsNullOrEmpty(value) && this.readyDropFolder != value)
                {
                    this.readyDropFolder = value;
                    OnPropertyChanged("ReadyDropFolder");
                }
                else if (string.IsNullOrEmpty(value))
                {
                    // A null or empty value always resets to the default and raises the
                    // notification, even when the folder already holds the default.
                    this.readyDropFolder = defaultReadyDropFolder;
                    OnPropertyChanged("ReadyDropFolder");
                }
            }
        }

        /// <summary>
        /// This has no DataMember attribute, so it is not written to the contract, and every
        /// instance reads and writes the same Configuration.AutoRun value.
        /// </summary>
        public virtual bool AutoStartApp
        {
            get { return DomainBase.Configuration.AutoRun; }
            set { DomainBase.Configuration.AutoRun = value; }
        }

        [DataMember(Name="DownloadVersion")]
        public virtual string DownloadVersion
        {
            get
            {
                return downloadVersion;
            }
            set
            {
                if (this.downloadVersion != value)
                {
                    this.downloadVersion = value;
                    OnPropertyChanged("DownloadVersion");
                }
            }
        }

        #endregion

        #region IDisposable Members

        public override void Dispose()
        {
            // Resets the fields directly, so no change notifications are raised; the folder
            // becomes null, not the default.
            this.enableLogFile = false;
            this.enableNotificatioin = false;
            this.readyDropFolder = null;
            base.Dispose();
        }
#endregion
    };


    public class EncodedStringSurrogate : IDataContractSurrogate
    {
        public virtual Type GetDataContractType(Type type)
        {
            // Any type derived from EncodedString is reported to the serializer as EncodedString
            // itself.
            if (typeof(EncodedString).IsAssignableFrom(type))
            {
                return typeof(EncodedString);
            }
            return type;
        }

        public virtual object GetObjectToSerialize(object obj, Type targetType)
        {
            if(obj is EncodedString)
            {
                // Copies only Data into a new base EncodedString, so the serialized object matches
                // the contract type returned above.
                EncodedString data = new EncodedString();
                data.Data = ((EncodedString)obj).Data;
                return data;
            }
            return obj;
        }

        public virtual object GetDeserializedObject(object obj, Type targetType)
        {
            if (obj is EncodedString)
            {
                EncodedString encodeString = (EncodedString)obj;
                // Rebuilds the value through the constructor that takes the Data text.
                return new EncodedString(encodeString.Data);
            }
            return obj;
        }

        public virtual Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            // During schema import only the name EncodedString maps to a CLR type; every other
            // name returns null.
            if (typeName.Equals("EncodedString"))
            {
                return typeof(EncodedString);
            }
            return null;
        }

        public virtual CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }

        public virtual object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        public virtual object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        public virtual void GetKnownCustomDataTypes(System.Collections.ObjectModel.Collection<Type> customDataTypes)
        {
        }
    }

    public class EncodedStringJsonSurrogate : EncodedStringSurrogate
    {
        public override object GetObjectToSerialize(object obj, Type targetType)
        {
            if(obj is EncodedString)
            {
                EncodedString data = new EncodedString();
                // For example, Data "a b&c" is written as "a+b%26c".
                data.Data = HttpUtility.UrlEncode(((EncodedString)obj).Data);
                return data;
            }
            return obj;
        }

        public override object GetDeserializedObject(object obj, Type targetType)
        {
            if(obj is EncodedString)
            {
                EncodedString encodeString = (EncodedString)obj;
                // Reverses the encoding on read, so "a+b%26c" comes back as "a b&c".
                return new EncodedString(HttpUtility.UrlDecode(encodeString.Data));
            }
            return obj;
        }
    }
}
