/*
 * Models a shared file path as a share of type 1. It adds a path, an access flag, availability, a
 * network id and an XML data payload to the name, type and access list kept by Share. toShareXml
 * writes these values as child elements of a ShareType root, and fromShareXml reads them back in
 * the same fixed order, so Share.toXml and Share.fromXml can wrap and unwrap a FileShare without
 * knowing its fields. Contacts and ExtContacts expose the inherited AccessList, the second as its
 * own Hashtable.
 */
using System.Collections;
using System.Xml;
using System;
using RallaLix.Model;
using RallaLix.Model.utils;

namespace LeafShareManager.p2p.Share
{

    /// <summary>
    /// Lists IShareBase again although Share already implements it, so calls made through the
    /// interface map to the public members declared in this class.
    /// </summary>
    public class FileShare : Share, IShareBase
    {

        private bool access_ = false;
        private string NetId_ = string.Empty;
        private string path_ = string.Empty;
        private bool available_ = true;

        public FileShare()
        {
            // Every constructor sets Type to 1, which toShareXml writes out and Share.Equals
            // compares.
            this.Type = 1;
        }

        public FileShare(string path)
        {
            this.Type = 1;
            this.path_ = path;
        }

        public FileShare(string path, bool access)
        {
            this.Type = 1;
            this.path_ = path;
            this.access_ = access;
        }

        /// <summary>
        /// Written to the Class element by toShareXml and replaced by whatever text fromShareXml
        /// finds there.
        /// </summary>
        private string classname = "p2p.Share.FileShare";

        public string Classname
        {
            set { classname = value; }
            get { return classname; }
        }

        public int ShareType
        {
            get { return this.Type; }
        }

        public string NetId
        {
            get { return NetId_; }
            set { NetId_ = value; }
        }

        public string Alias
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        public string Path
        {
            get { return this.path_; }
            set { this.path_ = value; }
        }

        public bool Access
        {
            get { return access_; }
            set { access_ = value; }
        }

        public bool Available
        {
            get { return this.available_; }
            set { this.available_ = value; }
        }

        public ICollection Contacts
        {
            get { return this.Alist.Accesses; }
        }

        /// <summary>
        /// Returns the AccessList's own Hashtable rather than a copy, so adding or removing entries
        /// through it changes who is listed for this share.
        /// </summary>
        public Hashtable ExtContacts
        {
            get { return this.Alist.GetExtContacts(); }
        }

        private string data_ = string.Empty;

        public string Data
        {
            get { return this.data_; }
        }

        /// <summary>
        /// Empty input leaves Data unchanged. Malformed XML makes LoadXml throw before the
        /// assignment, so Data keeps its earlier value. Otherwise Data holds the markup as reparsed
        /// by XmlDocument.
        /// </summary>
        public void SetData(string xmldata)
        {
            //we are expecting to get xmlString as data
            if (!StringUtils.IsEmpty(xmldata))
            {
                // if we can't parse this xml we can't have it
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmldata);

                this.data_ = doc.InnerXml;
            }
        }

        /// <summary>
        /// Builds a ShareType root with one child per field, and no XML declaration, because
        /// Share.toXml embeds this string as escaped text inside its own Share element.
        /// </summary>
        public override string toShareXml()
        {
            //these values have their accessors
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement mroot = xmlDoc.CreateElement("ShareType");

            XmlElement mname = xmlDoc.CreateElement("Name");
            mname.InnerText = Name;
            mroot.AppendChild(mname);

            XmlElement mtype = xmlDoc.CreateElement("Type");
            mtype.InnerText = Convert.ToString(Type);
            mroot.AppendChild(mtype);

            XmlElement mclass = xmlDoc.CreateElement("Class");
            mclass.InnerText = this.classname;
            mroot.AppendChild(mclass);

            XmlElement mpath = xmlDoc.CreateElement("Path");
            mpath.InnerText = this.Path;
            mroot.AppendChild(mpath);

            XmlElement maccess = xmlDoc.CreateElement("Access");
            maccess.InnerText = this.Access.ToString();
            mroot.AppendChild(maccess);

            XmlElement mavailable = xmlDoc.CreateElement("Available");
            mavailable.InnerText = this.Available.ToString();
            mroot.AppendChild(mavailable);

            XmlElement mNetId = xmlDoc.CreateElement("NetworkId");
            mNetId.InnerText = NetId;
            mroot.AppendChild(mNetId);

            xmlDoc.AppendChild(mroot);

            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Reads each element in the order toShareXml writes them and returns at the first one
        /// missing, so later fields keep their current values. For example, input without Access
        /// sets Name, Type, Class and Path but leaves Access, Available and NetId as they were. A
        /// non-numeric Type, or a flag that bool.Parse rejects, throws; True and False, as written
        /// by toShareXml, are accepted.
        /// </summary>
        public override void fromShareXml(string xmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);

            XmlElement mroot = doc.DocumentElement;

            // GetElementsByTagName searches all descendants of the root, so only the first match
            // for each name is used.
            XmlNodeList data = mroot.GetElementsByTagName("Name");
            if (data.Count <= 0) return;
            this.Name = (string)data[0].InnerText;

            data = mroot.GetElementsByTagName("Type");
            if (data.Count <= 0) return;
            this.Type = Convert.ToInt32(data[0].InnerText);

            data = mroot.GetElementsByTagName("Class");
            if (data.Count <= 0) return;
            this.classname = data[0].InnerText;

            data = mroot.GetElementsByTagName("Path");
            if (data.Count <= 0) return;
            this.Path = data[0].InnerText;

            data = mroot.GetElementsByTagName("Access");
            if (data.Count <= 0) return;
            this.Access = bool.Parse(data[0].InnerText);

            data = mroot.GetElementsByTagName("Available");
            if (data.Count <= 0) return;
            this.Available = bool.Parse(data[0].InnerText);

            data = mroot.GetElementsByTagName("NetworkId");
            if (data.Count <= 0) return;
            this.NetId = data[0].InnerText;

            return;
        }
    }

}
