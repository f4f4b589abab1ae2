/*
 * Holds a share record of type 3 and converts it to and from a flat XML record. toShareXml writes
 * a ShareType root with Name, Type, Class, Path, Access, Available and NetworkId. fromShareXml
 * reads them back in that order and stops at the first missing one. Data is filled only through
 * SetData, which stores caller-given XML in normalized form; parsing a record leaves it unchanged.
 */
using System;
using System.Collections;
using System.Xml;
using RallaLix.Model;
using RallaLix.Model.utils;

namespace LeafShareManager.p2p.Share {
    /// <summary>
    /// Summary description for WindowsMediaShare.
    /// </summary>
    public class WindowsMediaShare: Share, IShareBase {
        /// <summary>
        /// False until a constructor or a parsed record sets it.
        /// </summary>
        private bool access_ = false;
        private string NetId_ = string.Empty;
        private string path_ = string.Empty;
        /// <summary>
        /// Starts true, so a new share is available until a record says otherwise.
        /// </summary>
        private bool available_ = true;
        /// <summary>
        /// Default text for the Class element; a parsed record replaces it.
        /// </summary>
        private string classname = "p2p.Share.WindowsMediaShare";
        /// <summary>
        /// Stays empty until SetData gets a non-empty string; fromShareXml never changes it.
        /// </summary>
        private string data_ = string.Empty; // xml data

        #region Constructor

        /// <summary>
        /// Each constructor sets Type to 3, but fromShareXml may replace it with the record's
        /// value, so ShareType can differ from 3.
        /// </summary>
        public WindowsMediaShare() {
            Type = 3;
        } // default

        public WindowsMediaShare(string path) {
            Type = 3;
            path_ = path;
        } // path

        public WindowsMediaShare(string path, bool access) {
            Type = 3;
            path_ = path;
            access_ = access;
        } // path

        #endregion

        #region Properties

        public int ShareType {
            get {
                return Type;
            }
        } // ShareType

        public string NetId {
            get {
                return NetId_;
            }
            set {
                NetId_ = value;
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
                return path_;
            }
            set {
                path_ = value;
            }
        } // Path

        public bool Access {
            get {
                return access_;
            }
            set {
                access_ = value;
            }
        } // Access

        public bool Available {
            get {
                return available_;
            }
            set {
                available_ = value;
            }
        } // Available

        public ICollection Contacts {
            get {
                return Alist.Accesses;
            }
        } //Contacts

        public Hashtable ExtContacts {
            get {
                return Alist.GetExtContacts();
            }
        } // ExtContacts

        public string Data {
            get {
                return data_;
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
        /// If StringUtils.IsEmpty judges the input empty, data_ keeps its old value. Otherwise
        /// LoadXml throws XmlException on malformed text before anything changes, and the
        /// re-serialized InnerXml is stored.
        /// </summary>
        public void SetData(string xmldata) {
            if ( !StringUtils.IsEmpty( xmldata ) ) {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml( xmldata );
                this.data_ = xmlDoc.InnerXml;
            }
        } // SetData

        #region Methods
        /// <summary>
        /// Builds the record with no XML declaration. bool.ToString writes True or False, which
        /// Boolean.Parse accepts, so the record survives a round trip through fromShareXml.
        /// Example: Type 3 with Available true gives &lt;Type&gt;3&lt;/Type&gt; and
        /// &lt;Available&gt;True&lt;/Available&gt;.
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
        /// Each element is read only if every element before it was found: with no Name nothing
        /// changes, and with no Path, Access, Available and NetworkId stay as they were.
        /// GetElementsByTagName looks through all descendants of the root and uses the first match
        /// in document order.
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
                    // Convert.ToInt32 throws FormatException on non-numeric text, after Name has
                    // already been set.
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
        } // fromShareXml

        #endregion
    } // WindowsMediaShare
} // namespace LeafShareManager.p2p.Share
