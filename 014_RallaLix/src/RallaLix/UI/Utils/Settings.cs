using System.Security.Cryptography;
using System.Windows.Forms;

namespace RallaLix.UI.Utils
{
    /// <summary>
    /// Callback invoked with the changed option value, typed per option.
    /// </summary>
    public delegate void OptionsEventHandler<T>(T newValue);

    public enum ProxyType { Http, Https, Socks4, Socks5, Socks }
}
