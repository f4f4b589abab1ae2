using System.Windows.Forms;
using RallaLix.Model.Collection;
using RallaLix.Properties;

namespace RallaLix.UI
{
    /// <summary>
    /// The window opened for adding a PC to a network or creating a network.
    /// </summary>
    public enum TypeWindow { AddRemUser, CreateNet }

    /// <summary>
    /// The add-user and create-network window over the networks the panel holds; its caption is
    /// the menu text that opens it.
    /// </summary>
    public class UserForm : Form
    {
        public UserForm(TypeWindow type, ReadOnlyNetworkCollection networks)
        {
            this.Text = (type == TypeWindow.AddRemUser) ? Settings.Default.ADD_USER_TONETWORK_MENU : Settings.Default.CREATE_NETWORK_MENU;
        }
    }
}
