using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace RallaLix
{
    /// <summary>
    /// One engine parameter of the p2p parameter file: Type 0 is an integer, 1 a string.
    /// </summary>
    public class P2PSetting
    {
        private string name;
        private int type;
        private object value;

        public P2PSetting(string name, int type, object value)
        {
            this.name = name;
            this.type = type;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public int Type
        {
            get { return type; }
        }

        public object Value
        {
            get { return value; }
        }
    }

    /// <summary>
    /// The p2p parameter file beside the program: &lt;P2PSettings&gt; with one
    /// &lt;P2PSetting Name="" Type="" Value=""/&gt; per engine parameter, read when constructed.
    /// </summary>
    public class P2PConfigSettings : IDisposable
    {
        private List<P2PSetting> settings = new List<P2PSetting>();

        public P2PConfigSettings(string fileName)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
            foreach (XmlElement node in xdoc.GetElementsByTagName("P2PSetting"))
            {
                settings.Add(new P2PSetting(node.GetAttribute("Name"), Convert.ToInt32(node.GetAttribute("Type")), node.GetAttribute("Value")));
            }
        }

        public IEnumerable<P2PSetting> P2PSettings
        {
            get { return settings; }
        }

        public void Dispose()
        {
            settings.Clear();
        }
    }
}
