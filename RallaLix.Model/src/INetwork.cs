/*
 * Declares a network model. INetworkBase holds identity, owner, contacts, share types and
 * connection flags, with calls that change a user's status or connection status and with text
 * conversion through ToXml and FromXml. INetwork adds a tree node collection for display.
 */
using System.Collections.Generic;
using RallaLix.Model;
using System.Windows.Forms;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;

namespace RallaLix.Model
{
    public interface INetwork : INetworkBase
    {
        /// <summary>
        /// Exposes a WinForms TreeNodeCollection, so implementations depend on
        /// System.Windows.Forms.
        /// </summary>
        TreeNodeCollection Nodes { get; }
    }



    public interface INetworkBase
    {
        bool IsRanAutoConn { get; set; }


        string NetID { get; set; }


        string NetworkName { get; set; }


        string FullNetworkName { get; }


        string NetworkOwner { get; set; }


        bool P2PConnected { get; set; }


        ContactCollection Contacts { get; }


        List<ShareType> ShareTypes { get; }


        bool AutoConnect { get; set; }


        void ChangeStatus(string userId, int status, ICollection<IBaseNode> nodes);


        void ChangeConnectionStatus(string userId, P2PCONN_STATUS connStatus, string ip);


        string ToXml();


        void FromXml(string xmlText);
    }
}
