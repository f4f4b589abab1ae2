/*
 * Holds a share record of type 4 and converts it to and from a flat XML record. toShareXml writes
 * a ShareType root holding Name, Type, Class, Path, Access, Available and NetworkId. fromShareXml
 * reads the same elements back in that order and stops at the first one missing. After each parse,
 * SetData() rebuilds the Data string from the BriroTec instance's RDCServerPort and RDCServerPswd,
 * so Data comes from those local values and not from anything in the parsed record.
 */
using System;
using System.Collections;
using System.Xml;
using RallaLix.Model;
using RallaLix.Model.utils;
using NorvaLor;

namespace LeafShareManager.p2p.Share {
    public class RDCShare : Share, IShareBase {
        private bool access = false;
        private string netId = string.Empty;
        private string path = string.Empty;
        /// <summary>
        /// Starts true, so a new share reports itself available until a parsed record says
        /// otherwise.
        /// </summary>
        private bool available = true;
        /// <summary>
        /// Default text for the Class element; fromShareXml overwrites it with whatever the record
        /// carries.
        /// </summary>
        private string classname = "p2p.Share.VNCShare";
        /// <summary>
        /// Holds the normalized XML text and stays empty until SetData receives a non-empty string.
        /// </summary>
        private string data = string.Empty; // xml data

        #region Constructor

        /// <summary>
        /// Each constructor sets Type to 4, but fromShareXml may later replace it with the record's
        /// Type value, so ShareType is not fixed at 4.
        /// </summary>
        public RDCShare() {
            Type = 4;
        } // default

        public RDCShare(string Path) {
            Type = 4;
            path = Path;
        } // Path

        public RDCShare(string Path, bool Access) {
            Type = 4;
            path = Path;
            access = Access;
        } // Path

        #endregion

        #region Properties

        public int ShareType {
            get {
                return Type;
            }
        } // ShareType

        public string NetId {
            get {
                return netId;
            }
            set {
                netId = value;
            }
        } // NetId

        public string Alias {
            get {
                return Name;
            }
            set {
                Name = value;
            }
        } // Alias

        public string Path {
            get {
                return path;
            }
            set {
                path = value;
            }
        } // Path

        public bool Access {
            get {
                return access;
            }
            set {
                access = value;
            }
        } // Access

        public bool Available {
            get {
                return available;
            }
            set {
                available = value;
            }
        } // Available

        public ICollection Contacts {
            get {
                return Alist.Accesses;
            }
        } // Contacts

        public Hashtable ExtContacts {
            get {
                return Alist.GetExtContacts();
            }
        } // ExtContacts

        public string Data {
            get {
                return data;
            }
        } // Data

        public string Classname {
            get {
                return classname;
            }
            set {
                classname = value;
            }
        }

        #endregion

        /// <summary>
        /// Builds an rdc element with Port and Pswd children and stores it through SetData(string),
        /// which parses the text again and keeps its InnerXml. The cast throws InvalidCastException
        /// if BriroTecManager.Instance is not a BriroTec.
        /// </summary>
        protected void SetData() {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement rdcnode = xmlDoc.CreateElement( "rdc" );

            XmlElement portNode = xmlDoc.CreateElement( "Port" );
            portNode.InnerText = ((BriroTec)BriroTecManager.Instance).RDCServerPort.ToString();
            rdcnode.AppendChild( portNode );

            XmlElement pswdNode = xmlDoc.CreateElement( "Pswd" );
            // RDCServerPswd is a byte array, written as Base64 text; a reader must decode it to
            // get the same bytes back.
            pswdNode.InnerText = Convert.ToBase64String( ((BriroTec)BriroTecManager.Instance).RDCServerPswd );
            rdcnode.AppendChild( pswdNode );

            xmlDoc.AppendChild( rdcnode );
            SetData( xmlDoc.InnerXml );
        }

        /// <summary>
        /// If StringUtils.IsEmpty judges the input empty, Data keeps its old value. Otherwise
        /// LoadXml parses the text and throws XmlException on malformed input before data is
        /// touched, and InnerXml stores the re-serialized form.
        /// </summary>
        public void SetData(string xmldata) {
            if ( !StringUtils.IsEmpty( xmldata ) ) {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml( xmldata );
                data = xmlDoc.InnerXml;
            }
        } // SetData

        #region Methods
        /// <summary>
        /// Builds the record with no XML declaration. bool.ToString writes True or False, which
        /// Boolean.Parse in fromShareXml accepts, so a record survives a round trip. Example: Type
        /// 4 with Access false gives &lt;Type&gt;4&lt;/Type&gt; and
        /// &lt;Access&gt;False&lt;/Access&gt;.
        /// </summary>
        public override string toShareXml() {
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement shareTypeNode = xmlDoc.CreateElement( "", "ShareType", "" );

            XmlElement nameNode = xmlDoc.CreateElement( "Name" );
            nameNode.InnerText = Name;
            shareTypeNode.AppendChild( nameNode );

            XmlElement typeNode = xmlDoc.CreateElement( "Type" );
            typeNode.InnerText = System.Convert.ToString( Type );
            shareTypeNode.AppendChild( typeNode );

            XmlElement classNode = xmlDoc.CreateElement( "Class" );
            classNode.InnerText = classname;
            shareTypeNode.AppendChild( classNode );

            XmlElement pathNode = xmlDoc.CreateElement( "Path" );
            pathNode.InnerText = this.Path;
            shareTypeNode.AppendChild( pathNode );

            XmlElement accessNode = xmlDoc.CreateElement( "Access" );
            accessNode.InnerText = this.Access.ToString();
            shareTypeNode.AppendChild( accessNode );

            XmlElement availableNode = xmlDoc.CreateElement( "Available" );
            availableNode.InnerText = this.Available.ToString();
            shareTypeNode.AppendChild( availableNode );

            XmlElement networkIdNode = xmlDoc.CreateElement( "NetworkId" );
            networkIdNode.InnerText = this.NetId;
            shareTypeNode.AppendChild( networkIdNode );

            xmlDoc.AppendChild( shareTypeNode );

            return xmlDoc.OuterXml;
        } // toShareXml

        /// <summary>
        /// Each element is read only if every element before it was found. A record lacking Class
        /// therefore leaves Path, Access, Available and NetworkId unchanged. GetElementsByTagName
        /// searches all descendants of the root and takes the first match in document order. The
        /// root ShareType never matches Type, because tag names must be equal.
        /// </summary>
        public override void fromShareXml(string xmlString) {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml( xmlString );

            XmlElement topElement = xmlDoc.DocumentElement;

            // Name
            XmlNodeList nameList = topElement.GetElementsByTagName( "Name" );
            if ( nameList.Count > 0 ) {
                this.Name = nameList[0].InnerText;

                // Type
                XmlNodeList typeList = topElement.GetElementsByTagName( "Type" );
                if ( typeList.Count > 0 ) {
                    // Convert.ToInt32 throws FormatException on text that is not an integer; Name
                    // is already set by then and the later fields stay unread.
                    this.Type = System.Convert.ToInt32( typeList[0].InnerText );

                    // Class
                    XmlNodeList classList = topElement.GetElementsByTagName( "Class" );
                    if ( classList.Count > 0 ) {
                        classname = classList[0].InnerText;

                        // Path
                        XmlNodeList pathList = topElement.GetElementsByTagName( "Path" );
                        if ( pathList.Count > 0 ) {
                            this.Path = pathList[0].InnerText;

                            // Access
                            XmlNodeList accessList = topElement.GetElementsByTagName( "Access" );
                            if ( accessList.Count > 0 ) {
                                // Boolean.Parse accepts True or False in any letter case and
                                // throws FormatException on any other text.
                                Access = System.Boolean.Parse( accessList[0].InnerText );

                                // Available
                                XmlNodeList availableList = topElement.GetElementsByTagName( "Available" );
                                if ( availableList.Count > 0 ) {
                                    Available = System.Boolean.Parse( availableList[0].InnerText );

                                    // NetworkId
                                    XmlNodeList netIdList = topElement.GetElementsByTagName( "NetworkId" );
                                    if ( netIdList.Count > 0 ) {
                                        NetId = netIdList[0].InnerText;                                    
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs even when the nesting stopped early or matched nothing, so Data is rebuilt
            // after every parse that gets this far. A LoadXml failure or a parse exception above
            // throws before reaching it.
            SetData();
        }

        #endregion
    } // RDCShare
} // namespace LeafShareManager.p2p.Share
