using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;

namespace RallaLix.Model.utils.Options
{
    /// <summary>
    /// Base of every options part: change notices, and the import of a legacy XML settings node.
    /// </summary>
    [DataContract]
    public class RootData : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RootData()
        {
        }

        public RootData(XmlNode root)
        {
            LegacyInitialize(root);
        }

        protected virtual void LegacyInitialize(XmlNode root)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
