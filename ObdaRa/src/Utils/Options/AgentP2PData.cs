/*
 * Holds the agent's peer-to-peer connection settings as data-contract properties. These cover
 * device make and model, firewall and retry counts, protocol, port, port forwarding, encryption
 * and the rescan, reuse and firewall switches. The constructors start from the field defaults.
 * Values are then replaced from a legacy XML node in LegacyInitialize or from another
 * IAgentP2PData in Clone. Every setter except Encryption raises PropertyChanged only on a real
 * change. The firewall count, retry count and port are kept as strings, exactly as they were read.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

namespace ObdaRa.Utils.Options
{
    [DataContract(Name = "P2PSettings")]
    public class AgentP2PData : RootData, IAgentP2PData
    {
        /// <summary>
        /// Defaults used when neither XML nor Clone supplies a value: make "Netgear", empty model,
        /// firewall count "2" and retries "1".
        /// </summary>
        protected string strMake = "Netgear";
        protected string strModel = String.Empty;
        protected string strFireWall_Num = "2";
        protected string strRetries_Num = "1";

        protected bool blPort_frwrd = false;

        protected string strProtocol = "TCP";
        protected string strPort = "6300";
        /// <summary>
        /// Stored as an int, with 1 meaning on and any other value off, and exposed as the bool
        /// Encryption.
        /// </summary>
        protected int intEncryption = 1;

        protected bool enableRescanDevLst = true;
        protected bool enableReuseConn = true;
        protected bool enableFireWall = false;

        public AgentP2PData()
            : base() { }

        public AgentP2PData(XmlNode root)
            : base(root) { }

        /// <summary>
        /// Runs the parameterless constructor first, then copies every setting from data.
        /// </summary>
        public AgentP2PData(IP2PData data)
            : this()
        {
            Clone(data);
        }

        /// <summary>
        /// Each element is read only when present, so absent ones keep their defaults.
        /// Boolean.Parse and Convert.ToInt32 throw on malformed text, and nothing here catches it.
        /// </summary>
        protected override void LegacyInitialize(XmlNode root)
        {
            if (root != null)
            {
                XmlNode node = root.SelectSingleNode("Make");
                if (node != null) strMake = node.InnerText;

                node = root.SelectSingleNode("Model");
                if (node != null) strModel = node.InnerText;

                node = root.SelectSingleNode("FireWall_Num");
                if (node != null) strFireWall_Num = node.InnerText;

                node = root.SelectSingleNode("Retries_Num");
                if (node != null) strRetries_Num = node.InnerText;

                node = root.SelectSingleNode("Port_frwrd");
                if (node != null) blPort_frwrd = Boolean.Parse(node.InnerText);

                node = root.SelectSingleNode("Protocol");
                if (node != null) strProtocol = node.InnerText;

                node = root.SelectSingleNode("Port");
                if (node != null) strPort = node.InnerText;

                // Any number other than 1, for example 2, reads back as false through Encryption.
                node = root.SelectSingleNode("Encryption");
                if (node != null) intEncryption = Convert.ToInt32(node.InnerText);

                node = root.SelectSingleNode("EnableFireWall");
                if (node != null) enableFireWall = Boolean.Parse(node.InnerText);


                // The legacy element is named EnableRescan, not EnableRescanDevLst. Renaming
                // either side without the other loses this value.
                node = root.SelectSingleNode("EnableRescan");
                if (node != null) enableRescanDevLst = Boolean.Parse(node.InnerText);
                node = root.SelectSingleNode("EnableReuseConn");
                if (node != null) enableReuseConn = Boolean.Parse(node.InnerText);
            }
        }

        /// <summary>
        /// Goes through the setters, so changed values raise PropertyChanged. Encryption raises its
        /// event here even when the value is unchanged. data must also implement IAgentP2PData, or
        /// the casts throw InvalidCastException.
        /// </summary>
        public void Clone(IP2PData data)
        {
            Make = ((IAgentP2PData)data).Make;
            Model = ((IAgentP2PData)data).Model;
            FireWallNum = ((IAgentP2PData)data).FireWallNum;
            RetriesNum = ((IAgentP2PData)data).RetriesNum;
            Protocol = ((IAgentP2PData)data).Protocol;
            Port = ((IAgentP2PData)data).Port;
            PortFrwrd = ((IAgentP2PData)data).PortFrwrd;
            Encryption = ((IAgentP2PData)data).Encryption;
            EnableRescanDevLst = ((IAgentP2PData)data).EnableRescanDevLst;
            EnableReuseConn = ((IAgentP2PData)data).EnableReuseConn;
            EnableFireWall = ((IAgentP2PData)data).EnableFireWall;
        }

        /// <summary>
        /// JSON-loaded data is copied exactly as a normal clone is.
        /// </summary>
        public void CloneFromJson(IP2PData data)
        {
            Clone(data);
        }

        [DataMember]
        public virtual string Make
        {
            get
            {
                return strMake;
            }
            set
            {
                if (strMake != value)
                {
                    strMake = value;
                    OnPropertyChanged("Make");
                }
            }
        }

        [DataMember]
        public virtual string Model
        {
            get
            {
                return strModel;
            }
            set
            {
                if (strModel != value)
                {
                    strModel = value;
                    OnPropertyChanged("Model");
                }

            }
        }

        [DataMember]
        public virtual string FireWallNum
        {
            get
            {
                return strFireWall_Num;
            }
            set
            {
                if (strFireWall_Num != value)
                {
                    strFireWall_Num = value;
                    OnPropertyChanged("FireWallNum");
                }
            }
        }

        [DataMember]
        public virtual string RetriesNum
        {
            get
            {
                return strRetries_Num;
            }
            set
            {
                if (strRetries_Num != value)
                {
                    strRetries_Num = value;
                    OnPropertyChanged("RetriesNum");
                }
            }
        }

        [DataMember]
        public virtual string Protocol
        {
            get
            {
                return strProtocol;
            }
            set
            {
                if (strProtocol != value)
                {
                    strProtocol = value;
                    OnPropertyChanged("Protocol");
                }
            }
        }

        [DataMember]
        public virtual string Port
        {
            get
            {
                return strPort;
            }
            set
            {
                if (strPort != value)
                {
                    strPort = value;
                    OnPropertyChanged("Port");
                }

            }
        }

        [DataMember]
        public virtual bool PortFrwrd
        {
            get
            {
                return blPort_frwrd;
            }
            set
            {
                if (blPort_frwrd != value)
                {
                    blPort_frwrd = value;
                    OnPropertyChanged("PortFrwrd");
                }
            }
        }

        /// <summary>
        /// Maps the stored int to a bool: 1 gives true, and any other value gives false.
        /// </summary>
        [DataMember]
        public virtual bool Encryption
        {
            get
            {
                return intEncryption == 1 ? true : false;

            }
            // Unlike the other setters, this one raises PropertyChanged on every assignment,
            // whether the value changed or not.
            set
            {
                if (value) intEncryption = 1;
                else intEncryption = 0;

                OnPropertyChanged("Encryption");
            }
        }


        [DataMember]
        public virtual bool EnableRescanDevLst
        {
            get
            {
                return enableRescanDevLst;
            }
            set
            {
                if (enableRescanDevLst != value)
                {
                    enableRescanDevLst = value;
                    OnPropertyChanged("EnableRescanDevLst");
                }
            }
        }

        [DataMember]
        public virtual bool EnableReuseConn
        {
            get
            {
                return enableReuseConn;
            }
            set
            {
                if (enableReuseConn != value)
                {
                    enableReuseConn = value;
                    OnPropertyChanged("EnableReuseConn");
                }
            }
        }

        [DataMember]
        public virtual bool EnableFireWall
        {
            get
            {
                return enableFireWall;
            }
            set
            {
                if (enableFireWall != value)
                {
                    enableFireWall = value;
                    OnPropertyChanged("EnableFireWall");
                }
            }
        }

        /// <summary>
        /// Resets the strings to empty and encryption to 0. Rescan and connection reuse go back to
        /// true, matching their field defaults.
        /// </summary>
        public override void Dispose()
        {
            strMake = string.Empty;
            strModel = string.Empty;
            strFireWall_Num = string.Empty;
            strRetries_Num = string.Empty;
            strProtocol = string.Empty;
            strPort = string.Empty;
            blPort_frwrd = false;
            intEncryption = 0;
            enableRescanDevLst = true;
            enableReuseConn = true;
            enableFireWall = false;

            base.Dispose();
        }
    }
}
