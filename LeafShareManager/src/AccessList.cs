using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

namespace LeafShareManager.p2p.Share
{
    /// <summary>
    /// Maps each contact key to an optional value, which may be null. Keys are the contacts allowed
    /// to reach a share.
    /// </summary>
    public class AccessList
    {
        /// <summary>
        /// The actual hashtable of this object we are maintaining.
        /// </summary>
        private Hashtable accesses = new Hashtable();

        /// <summary>
        /// Wrapper to look properly.
        /// This actually returns the keys of the internal hash_table.
        ///
        /// The accessList does not maintain a list of keys.
        /// The keys are the arrays of hash_tables called ips.
        /// </summary>
        public ICollection Accesses { get { return accesses.Keys; } }

        /// <summary>
        /// Constructor; the hashtable is created by its field initializer.
        /// </summary>
        public AccessList() { }

        /// <summary>
        /// Adds object to the hashtable under specifed key.
        /// </summary>
        /// <param name="Key">ipaddress</param>
        /// <param name="Value">arraylist of attributes related to this ipaddress</param>
        public void Add(object Key, object Value)
        {
            // Hashtable.Add throws ArgumentException if the key is already present or null. Use
            // SetValue to overwrite.
            accesses.Add(Key, Value);
        }

        public void Add(object Key)
        {
            // Adds a contact with a null value. GetValue then cannot tell it apart from a missing
            // key, so check with Contains.
            accesses.Add(Key, null);
        }

        /// <summary>
        /// Removes all associated objects with this ip entry.
        /// </summary>
        /// <param name="Key">ip address to be removed with all its attributes</param>
        public void Remove(object Key)
        {
            accesses.Remove(Key);
        }

        /// <summary>
        /// Fetches stored object from the hashtable.
        /// </summary>
        /// <param name="Key">ipaddress of attribute</param>
        /// <returns>value against this ip address</returns>
        public object GetValue(object Key)
        {
            // Returns null both for a missing key and for a key stored without a value.
            return accesses[Key];
        }

        /// <summary>
        /// Updates the value of a particular key.
        /// </summary>
        /// <param name="Key">ipaddress</param>
        /// <param name="Value">new value of this ip address</param>
        public void SetValue(object Key, object Value)
        {
            // The indexer inserts the key if it is absent and replaces the value if present, so
            // unlike Add it never throws on a duplicate.
            accesses[Key] = Value;
        }

        /// <summary>
        /// Checks existance of a particular key.
        /// </summary>
        /// <param name="Key">ipaddress</param>
        /// <returns>checks whether this ip address is present or not</returns>
        public bool Contains(object Key)
        {
            return accesses.ContainsKey(Key);
        }

        /// <summary>
        /// Returns the live internal table, not a copy, so changes made through it change this
        /// list.
        /// </summary>
        public Hashtable GetExtContacts()
        {
            return this.accesses;
        }

        /// <summary>
        /// Clear method.
        /// </summary>
        public void Clear()
        {
            accesses.Clear();
        }

        /// <summary>
        /// Destroy method.
        /// Clears all entries.
        /// </summary>
        public void Destroy()
        {
            Clear();
        }

        /// <summary>
        /// Merges into the existing entries instead of replacing them. Every "Allow" element at any
        /// depth becomes a key with a null value. Repeated members are skipped so they don't throw.
        /// With XmlResolver null, external entities and DTDs are not fetched.
        /// </summary>
        public void fromXml(string xmlstring)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlstring);

            XmlNodeList xlist = xmldoc.GetElementsByTagName("Allow");
            string member = string.Empty;
            for (int i = 0; i < xlist.Count; i++)
            {
                member = xlist[i].InnerText;

                if (!this.accesses.ContainsKey(member))
                    this.accesses.Add(member, null);
            }
        }
        
        /// <summary>
        /// Writes keys only and drops the values. Every key must be a string, or the foreach cast
        /// throws InvalidCastException.
        /// </summary>
        public string toXml()
        {
            string x = string.Empty;
            XmlDocument xmldoc = new XmlDocument();
            
            //create the xml declaration
            XmlNode xmldecl = xmldoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmldoc.AppendChild(xmldecl);

            XmlElement access = xmldoc.CreateElement("Access");

            XmlElement elem;
            foreach (string s in this.accesses.Keys)
            {
                elem = xmldoc.CreateElement("Allow");
                elem.InnerText = s;
                access.AppendChild(elem);
            }

            xmldoc.AppendChild(access);
            x = xmldoc.OuterXml;

            return x;
        }

        /// <summary>
        /// Unlike fromXml there is no duplicate check, so a repeated Member, or one already in the
        /// list, makes Add throw. A missing Member gives the key string.Empty. A missing or empty
        /// State gives a null value.
        /// </summary>
        public void fromXmlExt(string xmlstring)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlstring);

            XmlNodeList xlist = xmldoc.GetElementsByTagName("Allow");
            foreach (XmlNode item in xlist)
            {
                string mem = string.Empty;
                object ste = null;

                foreach (XmlNode node in item.ChildNodes)
                {
                    if (node.Name == "Member")
                        mem = node.InnerText;
                    if (node.Name == "State")
                    {
                        if (node.InnerText != string.Empty)
                        {
                            ste = node.InnerText;
                        }
                    }
                }

                this.accesses.Add(mem, ste);
            }
        }

        /// <summary>
        /// A null value is written as an empty State element, which fromXmlExt reads back as null.
        /// Other values come back as strings, because only ToString() is stored.
        /// </summary>
        public string toXmlExt()
        {
            string x = string.Empty;
            XmlDocument xmldoc = new XmlDocument();

            //create the xml declaration
            XmlNode xmldecl = xmldoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmldoc.AppendChild(xmldecl);

            XmlElement access = xmldoc.CreateElement("Access");

            XmlElement allow;
            XmlElement member;

            foreach (DictionaryEntry e in this.accesses)
            {
                allow = xmldoc.CreateElement("Allow");
                member = xmldoc.CreateElement("Member");
                member.InnerText = (string)e.Key;
                allow.AppendChild(member);
                XmlElement state = xmldoc.CreateElement("State");
                if (e.Value == null)
                {
                    state.InnerText = null;
                }
                else
                {
                    state.InnerText = e.Value.ToString();
                }
                allow.AppendChild(state);

                access.AppendChild(allow);
            }

            xmldoc.AppendChild(access);
            x = xmldoc.OuterXml;

            return x;
        }

    }
}
