/*
 * Base for shares, holding the name, numeric type and AccessList that each share carries, and
 * framing the subclass's own XML inside a Share element. toXml puts Name and Type into attributes
 * and the output of toShareXml into an escaped text node. fromXml checks those attributes and
 * hands the unescaped text back to fromShareXml. Equals and GetHashCode both key on Name and Type,
 * and the remaining IShareBase members are forwarded through the interface so that a subclass
 * listing IShareBase again supplies them.
 */
using System;
using System.Collections;
using System.Xml;
using RallaLix.Model;

namespace LeafShareManager.p2p.Share
{

    public abstract class Share : IShareBase
    {
        private int type;
        private string name = string.Empty;
        private bool populated = false;

        /// <summary>
        /// is a list of People who can have the access of this object
        /// </summary>
        private AccessList alist;
        /// <summary>
        /// The constructor creates a fresh list. Replacing it through this setter changes the list
        /// that Contacts and ExtContacts in subclasses read.
        /// </summary>
        public AccessList Alist
        {
            get { return alist; }
            set { alist = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        private bool Populated
        {
            get { return populated; }
            set { populated = value; }
        }

        public Share()
        {
            alist = new AccessList();
        }

        /// <summary>
        /// Empties the access list but leaves the share's name and type as they are.
        /// </summary>
        public void Destroy()
        {
            alist.Destroy();
        }

        public string toXml()
        {
            string xmlString = string.Empty;
            
            XmlDocument xmldoc = new XmlDocument();
            //create the xml declaration
            XmlNode xmldecl = xmldoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");

            xmldoc.AppendChild(xmldecl);
            XmlElement share = xmldoc.CreateElement("Share");
            share.SetAttribute("Name", Name);
            share.SetAttribute("Type", Type.ToString());

            // Added as a text node, so the subclass markup is escaped, e.g. <Name> becomes
            // &lt;Name&gt;. Reading InnerText in fromXml restores the original markup for
            // fromShareXml.
            XmlText text = xmldoc.CreateTextNode(this.toShareXml());
            share.AppendChild(text);
            
            xmldoc.AppendChild(share);

            xmlString = xmldoc.OuterXml;
            return xmlString;
        }

        public void fromXml(string xmlString)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;

            document.LoadXml(xmlString);
            XmlNodeList node = document.GetElementsByTagName("Share");
            if (node.Count > 0)
            {
                XmlAttributeCollection collection = node[0].Attributes;
                // Needs Name at attribute 0 and Type at attribute 1, the order toXml sets them in.
                // Otherwise, or if no Share element is found, nothing is loaded and no error is
                // raised.
                if (collection.Count > 1)
                {
                    if (collection[0].Name.Equals("Name")
                        && collection[1].Name.Equals("Type"))
                    {
                        this.fromShareXml(node[0].InnerText);
                    }
                }
            }
        }

        public override bool Equals(object obj)
        {
            bool Boolean = false;
            // Comparing runtime types keeps a share of one subclass from equalling a share of
            // another subclass that has the same name and type.
            if (obj == null || obj.GetType() != this.GetType())
            {
                Boolean = false;
            }
            else
            {
                Share s = (Share)obj;
                if (s.Name.Equals(this.Name))
                {
                    if (s.Type == this.Type)
                    {
                        Boolean = true;
                    }
                }
            }
            return Boolean;
        }

        /// <summary>
        /// Built from Name and Type, as Equals compares them, so equal shares hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // For example, a share of Type 1 hashes to its name's hash with the lowest bit
            // flipped.
            return Name.GetHashCode() ^ Type;
        }

        /// <summary>
        /// Each subclass lists IShareBase again with its own members, so these calls reach them.
        /// </summary>
        public string NetId
        {
            get { return ((IShareBase)this).NetId; }
            set { ((IShareBase)this).NetId = value; }
        }

        public void SetData(string data)
        {
            ((IShareBase)this).SetData(data);
        }

        int IShareBase.ShareType { get { return ((IShareBase)this).ShareType; } }
        string IShareBase.Alias { get { return ((IShareBase)this).Alias; } set { ((IShareBase)this).Alias = value; } }
        string IShareBase.Path { get { return ((IShareBase)this).Path; } set { ((IShareBase)this).Path = value; } }
        bool IShareBase.Access { get { return ((IShareBase)this).Access; } set { ((IShareBase)this).Access = value; } }
        bool IShareBase.Available { get { return ((IShareBase)this).Available; } set { ((IShareBase)this).Available = value; } }
        ICollection IShareBase.Contacts { get { return ((IShareBase)this).Contacts; } }
        Hashtable IShareBase.ExtContacts { get { return ((IShareBase)this).ExtContacts; } }
        string IShareBase.Data { get { return ((IShareBase)this).Data; } }

        /// <summary>
        /// Subclasses write and read their own fields through this pair, and whatever toShareXml
        /// returns is what fromXml later passes back to fromShareXml.
        /// </summary>
        abstract public string toShareXml();
        abstract public void fromShareXml(string xml);

    }//share

}
