/*
 * Holds a share's name, numeric type and class name and converts them to and from a small XML
 * record. toXml writes an XML declaration and a ShareType root with Name, Type and Class. fromXml
 * reads those three elements from anywhere in the document, so it can also take them from the
 * larger records the share classes write.
 */
using System.Xml;

namespace LeafShareManager.p2p.Share {
    public class ShareType {
        private int type;
        private string name;
        private string classname;
        public ShareType() {}

        #region Properties

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        } // Name

        public int Type {
            get {
                return type;
            }
            set {
                type = value;
            }
        }

        public string Classname {
            get {
                return classname;
            }
            set {
                classname = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: Name A, Type 4 and Class X give &lt;?xml
        /// version="1.0"?&gt;&lt;ShareType&gt;&lt;Name&gt;A&lt;/Name&gt;&lt;Type&gt;4&lt;/Type&gt;&lt;Class&gt;X&lt;/Class&gt;&lt;/ShareType&gt;.
        /// A declaration node created with empty arguments carries only version 1.0.
        /// </summary>
        public string toXml() {
            string xml = "";

            XmlDocument xmlDoc = new XmlDocument();

            System.Xml.XmlNode node = xmlDoc.CreateNode( XmlNodeType.XmlDeclaration, "", "" );
            xmlDoc.AppendChild( node );

            XmlElement shareTypeNode = xmlDoc.CreateElement("", "ShareType", "");

            XmlElement nameNode = xmlDoc.CreateElement("Name");
            nameNode.InnerText = name;
            shareTypeNode.AppendChild(nameNode);

            XmlElement typeNode = xmlDoc.CreateElement("Type");
            typeNode.InnerText = System.Convert.ToString(type);
            shareTypeNode.AppendChild(typeNode);

            XmlElement classNode = xmlDoc.CreateElement("Class");
            classNode.InnerText = classname;
            shareTypeNode.AppendChild(classNode);

            xmlDoc.AppendChild(shareTypeNode);

            xml = xmlDoc.OuterXml;

            return xml;
        }

        /// <summary>
        /// Fields are read in order, each only if the one before it was found. With no Name element
        /// nothing changes. A non-numeric Type throws FormatException after name is updated and
        /// before classname is read.
        /// </summary>
        public void fromXml(string xmlString) {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            // Name
            XmlNodeList nameList = xmlDoc.GetElementsByTagName("Name");
            if (nameList.Count > 0) {
                name = nameList[0].InnerText;

                // Type
                XmlNodeList typeList = xmlDoc.GetElementsByTagName("Type");
                if (typeList.Count > 0) {
                    type = System.Convert.ToInt32(typeList[0].InnerText);

                    // Class
                    XmlNodeList classList = xmlDoc.GetElementsByTagName("Class");
                    if (classList.Count > 0)
                        classname = classList[0].InnerText;
                }
            }
        }

        #endregion
    }
}
