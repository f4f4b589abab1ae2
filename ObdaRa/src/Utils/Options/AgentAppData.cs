/*
 * Holds the agent's application settings on top of AppData: auto-login, last user, session data,
 * the ready-drop folder flags and a priority string. Each one is a data-contract property that
 * raises PropertyChanged only when its value actually changes. Values arrive in three ways: from a
 * legacy XML node plus the user registry in LegacyInitialize, from another IAgentAppData through
 * Clone, or from JSON-loaded data through CloneFromJson. Dispose clears the agent fields before
 * handing over to the base class.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Xml;

using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

using NorvaLor;

namespace ObdaRa.Utils.Options
{
    [DataContract(Name = "ApplicationSettings")]
    public class AgentAppData : AppData, IAgentAppData
    {
        /// <summary>
        /// Computed once by the static constructor as the Personal folder joined with the
        /// READY_DROP_FOLDERS resource. It is used when the legacy XML gives an empty
        /// ReadyDropFolder.
        /// </summary>
        protected static string defaultReadyDropFolder = string.Empty;

        protected bool autoAuthorization;

        protected string lastAuthorizedUser = string.Empty;

        protected SessionData sessionInfo;

        protected bool enableReadyDropFolder;

        protected bool autoStartReadyDrop;
        /// <summary>
        /// Stays "Normal" until legacy XML, Clone or the Priority setter replaces it.
        /// </summary>
        protected string strPriority = "Normal";

        static AgentAppData()
        {
            defaultReadyDropFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Resources.READY_DROP_FOLDERS);
        }

        public AgentAppData()
            : base()
        {
            // The XmlNode constructor does not create a SessionData here. On that path sessionInfo
            // is set only by LegacyInitialize or through the SessionInfo setter.
            sessionInfo = new SessionData();
        }

        public AgentAppData(XmlNode root)
            : base(root) { }

        /// <summary>
        /// Chains to the parameterless constructor first so that sessionInfo exists. It then copies
        /// the settings from data through the property setters.
        /// </summary>
        public AgentAppData(IAppData data)
            : this()
        {
            Clone(data);
        }

        /// <summary>
        /// Each XML element is read only when present, so a missing element keeps the field's
        /// current value. Boolean.Parse throws FormatException on text other than true or false,
        /// and nothing here catches it. The login, last user, log-file and session values come from
        /// the LeafUserRegistry behind BriroTecManager.Instance, not from the XML. The session is
        /// rebuilt from its Base64 string.
        /// </summary>
        protected override void LegacyInitialize(XmlNode root)
        {
            if (root != null)
            {
                XmlNode node = root.SelectSingleNode("EnableNotification");
                if (node != null) enableNotificatioin = Boolean.Parse(node.InnerText);

                node = root.SelectSingleNode("ReadyDropFolder");
                // An element that is present but empty falls back to the Personal-folder default.
                // An absent element leaves readyDropFolder as it was.
                if (node != null) readyDropFolder = !string.IsNullOrEmpty(node.InnerText) ? node.InnerText : defaultReadyDropFolder;

                node = root.SelectSingleNode("EnableReadyDropShortcut");
                if (node != null) enableReadyDropFolder = Boolean.Parse(node.InnerText);

                node = root.SelectSingleNode("AutoStartReadyDrop");
                if (node != null) autoStartReadyDrop = Boolean.Parse(node.InnerText);

                node = root.SelectSingleNode("Priority");
                if (node != null) strPriority = node.InnerText;

                autoAuthorization = ((LeafUserRegistry)BriroTecManager.Instance).AutoLogin;
                lastAuthorizedUser = ((LeafUserRegistry)BriroTecManager.Instance).LastUser;
                enableLogFile = ((LeafUserRegistry)BriroTecManager.Instance).EnableLogFile;
                sessionInfo = ((LeafUserRegistry)BriroTecManager.Instance).SessionData.FromBase64String<SessionData>();
            }
        }

        /// <summary>
        /// Copies through the setters, so each changed value raises PropertyChanged. SessionInfo is
        /// not copied. The argument must be an IAgentAppData, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public override void Clone(IAppData data)
        {
            AutoAuthorization = ((IAgentAppData)data).AutoAuthorization;
            LastAuthorizedUser = ((IAgentAppData)data).LastAuthorizedUser;
            EnableLogFile = ((IAgentAppData)data).EnableLogFile;
            EnableNotification = ((IAgentAppData)data).EnableNotification;
            EnableReadyDropFolder = ((IAgentAppData)data).EnableReadyDropFolder;
            AutoStartReadyDrop = ((IAgentAppData)data).AutoStartReadyDrop;
            ReadyDropFolder = ((IAgentAppData)data).ReadyDropFolder;
            Priority = ((IAgentAppData)data).Priority;
            AutoStartApp = ((IAgentAppData)data).AutoStartApp;
        }

        /// <summary>
        /// Same as Clone, except that LastAuthorizedUser is also left untouched. A JSON import
        /// therefore keeps the locally stored last user as well as the session.
        /// </summary>
        public override void CloneFromJson(IAppData data)
        {
            AutoAuthorization = ((IAgentAppData)data).AutoAuthorization;
            EnableLogFile = ((IAgentAppData)data).EnableLogFile;
            EnableNotification = ((IAgentAppData)data).EnableNotification;
            EnableReadyDropFolder = ((IAgentAppData)data).EnableReadyDropFolder;
            AutoStartReadyDrop = ((IAgentAppData)data).AutoStartReadyDrop;
            ReadyDropFolder = ((IAgentAppData)data).ReadyDropFolder;
            Priority = ((IAgentAppData)data).Priority;
            AutoStartApp = ((IAgentAppData)data).AutoStartApp;
        }

        [DataMember]
        public virtual bool AutoAuthorization
        {
            get
            {
                return autoAuthorization;
            }
            set
            {
                if (autoAuthorization != value)
                {
                    autoAuthorization = value;
                    OnPropertyChanged("AutoAuthorization");
                }

            }
        }

        [DataMember]
        public virtual string LastAuthorizedUser
        {
            get
            {
                return lastAuthorizedUser;
            }
            set
            {
                if (lastAuthorizedUser != value)
                {
                    lastAuthorizedUser = value;
                    OnPropertyChanged("LastAuthorizedUser");
                }

            }
        }

        /// <summary>
        /// Compared by reference, so assigning a different SessionData that has the same counter
        /// still raises PropertyChanged.
        /// </summary>
        [DataMember]
        public virtual SessionData SessionInfo
        {
            get
            {
                return sessionInfo;
            }
            set
            {
                if (sessionInfo != value)
                {
                    sessionInfo = value;
                    OnPropertyChanged("SessionInfo");
                }

            }
        }

        [DataMember]
        public virtual bool EnableReadyDropFolder
        {
            get
            {
                return enableReadyDropFolder;
            }
            set
            {
                if (enableReadyDropFolder != value)
                {
                    enableReadyDropFolder = value;
                    OnPropertyChanged("EnableReadyDropFolder");
                }

            }
        }

        [DataMember]
        public virtual bool AutoStartReadyDrop
        {
            get
            {
                return autoStartReadyDrop;
            }
            set
            {
                if (autoStartReadyDrop != value)
                {
                    autoStartReadyDrop = value;
                    OnPropertyChanged("AutoStartReadyDrop");
                }

            }
        }

        [DataMember]
        public virtual string Priority
        {
            get
            {
                return strPriority;
            }
            set
            {
                if (strPriority != value)
                {
                    strPriority = value;
                    OnPropertyChanged("Priority");
                }

            }
        }

        /// <summary>
        /// Resets the agent fields before calling base.Dispose. autoStartReadyDrop goes back to
        /// true rather than false, and the priority becomes an empty string rather than "Normal".
        /// </summary>
        public override void Dispose()
        {
            autoAuthorization = false;
            lastAuthorizedUser = string.Empty;
            sessionInfo = null;
            readyDropFolder = null;
            enableReadyDropFolder = false;
            autoStartReadyDrop = true;
            strPriority = string.Empty;

            base.Dispose();
        }
    }
}
