using System.Security.Cryptography;
using System.Windows.Forms;

namespace RallaLix.UI.Utils
{
    /// <summary>
    /// Callback invoked with the changed option value, typed per option.
    /// </summary>
    public delegate void OptionsEventHandler<T>(T newValue);

    public enum ProxyType { Http, Https, Socks4, Socks5, Socks }

    /// <summary>
    /// Hands the options to the P2P engine: the application options (firewall, retries, port
    /// forwarding, encryption, priority) and the proxy.
    /// </summary>
    public interface IAgentOptions
    {
        void SetApplicationOptions();

        void SetProxyOptions();
    }

    /// <summary>
    /// Where a member or a network of an edited list stands against the service.
    /// </summary>
    public enum StateMember { }

    /// <summary>
    /// Opens one connection with the parameters given, reporting its progress through the
    /// handler; an error is left in the event args.
    /// </summary>
    public delegate void P2PConnectDelegate(System.Collections.Hashtable parametrs, p2pclient.P2PConnPgrsHandler progressHandler, ref RallaLix.Model.utils.ChangeConnectionEventArgs connError);
}
