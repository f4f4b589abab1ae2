using Microsoft.Win32;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace RallaLix.Model.utils.Options
{
    public enum ProxyType
    {
        /// <summary>
        /// Http is 0, so an unset ProxyType reads as Http.
        /// </summary>
        Http,       //default
        Https,
        Socks4,
        Socks5,
        Socks
    }

    public interface IAppData
    {
        [DataMember]
        bool EnableLogFile { get; set; }

        [DataMember]
        bool EnableNotification { get; set; }

        /// <summary>
        /// Name fixes the key in saved data, so renaming the property keeps old files readable only
        /// while this name stays.
        /// </summary>
        [DataMember(Name = "ReadyDropFolderPath")]
        string ReadyDropFolder { get; set; }

        [DataMember(Name = "StartAppOnSystemStartUp")]
        bool AutoStartApp { get; set; }

        [DataMember(Name = "DownloadVersion")]
        string DownloadVersion { get; set; }

        void Clone(IAppData data);
        void CloneFromJson (IAppData data);
    }

    public interface INetProxyData
    {
        /// <summary>
        /// Serialized under the key "Proxies", not under the property's name.
        /// </summary>
        [DataMember(Name = "Proxies")]
        string ToString { get; set; }

        [DataMember]
        string ProxyUser { get; set; }

        [DataMember]
        string ProxyPassword { get; set; }

        [DataMember]
        bool AutodetectProxy { get; set; }

        [DataMember]
        bool EnableProxyAccount { get; set; }

        [DataMember]
        bool ManuallyDetectProxy { get; set; }

        void Clone(INetProxyData data);
        void CloneFromJson(INetProxyData data);

        void DetectProxySettings();

        /// <summary>
        /// These read-only members carry no DataMember, so they are not part of the saved contract.
        /// </summary>
        Proxies ManualProxy { get; }
        Proxies AutoProxy { get; }

        IWebProxy WebProxy { get; }
        NetworkCredential NetworkCredential { get; }
    }

    public interface IOptions
    {
        /// <summary>
        /// Saved under the keys "NetworkOptions" and "AppOptions", so both names are part of the
        /// stored format.
        /// </summary>
        [DataMember(Name = "NetworkOptions")]
        INetProxyData ProxyOptions { get; set; }

        [DataMember(Name = "AppOptions")]
        IAppData AppOptions { get; set; }

        void SaveOptions();
        string ToJSON();

        void Clone(IOptions data);
        void CloneFromJson(IOptions data);
    }
}
