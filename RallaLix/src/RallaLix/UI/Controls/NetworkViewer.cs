/*
 * Tracks one network's members, share-type permissions and peer-to-peer state, and reacts to
 * status, connection and share notifications by toggling member share nodes and sending rules
 * through BelvaTro.ShareContainer. NetworkViewer finds the MemberNode for a user id by scanning
 * its contacts, and hands every type-2 share rule to an XboxManager. Initialize builds that
 * XboxManager with a reference back to the viewer. XboxManager reads the owner, id and contacts
 * through INetworkBase on every call, so it sees later changes to NetworkOwner or the contact
 * list. Settings round-trip as a small XML fragment through ToXml and FromXml.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;

using System.Windows.Forms;

using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;
using RallaLix.Model.Collection;

using RallaLix.UI.Utils;

using Leaf.Controls;

using ObdaRa.Utils;
using NorvaLor;

namespace RallaLix.UI.Controls
{
    [Serializable]
    public class NetworkViewer : INetworkBase, IDisposable
    {
        #region ***** Fields *****

        /// <summary>
        /// Must hold an integer string before ReInviteWindow runs, because it is passed to
        /// Convert.ToInt32 there.
        /// </summary>
        private String netId = String.Empty;
        private String netName = String.Empty;
        /// <summary>
        /// User id of the network creator. It is compared with
        /// DalvaViaConfiguration.Instance.UserSettings.Name to decide whether the local user owns
        /// the network, which changes how shares are reset.
        /// </summary>
        private String owner = String.Empty;

        /// <summary>
        /// When true, ChangeShareState flips a member's Xbox node as soon as it enables it. This
        /// value is persisted by ToXml.
        /// </summary>
        private Boolean autoConnect = true;
        /// <summary>
        /// Written only through P2PConnected, so the open-connection registration and the local
        /// share reset stay in step with it.
        /// </summary>
        private Boolean p2pconected;
        private Boolean isRanAutoConn;

        /// <summary>
        /// Holds three entries, added by Initialize in the order VPN, Xbox, media player. FromXml
        /// matches stored entries to these by their enum name.
        /// </summary>
        private  List<ShareType> sharetypes = new List<ShareType>();
        /// <summary>
        /// Every loop in this class casts the items to MemberNode, so only MemberNode instances may
        /// be stored here.
        /// </summary>
        private ContactCollection contacts = new ContactCollection(false);

        /// <summary>
        /// Used only as Owner.Owner.MainThreadManager, to queue invite notifications.
        /// </summary>
        private MainPanel Owner;
        /// <summary>
        /// Created in Initialize. The P2PConnected setter and Dispose use it, so it must exist
        /// before either runs.
        /// </summary>
        private XboxManager xboxManager;
        #endregion

        public NetworkViewer(MainPanel owner)
        {
            // Initialize runs before Owner is assigned, which works because Initialize never reads
            // Owner.
            Initialize();
            this.Owner = owner;
        }

        ~NetworkViewer()
        {
            // Finalization goes through the same cleanup path as an explicit Dispose call.
            Dispose();
        }

        private void Initialize()
        {
            ShareType vpnshare = new ShareType(TypeOfShare.VirtualPrivateNetwork);
            sharetypes.Add(vpnshare);
            ShareType xboxshare = new ShareType(TypeOfShare.X_BOX);
            sharetypes.Add(xboxshare);
            ShareType wmshare = new ShareType(TypeOfShare.WM_PLAYER);
            sharetypes.Add(wmshare);
            xboxManager = new XboxManager(this);
        }

        public void Dispose(bool clear)
        {
            // With clear set, the share container also drops this network by id before the general
            // cleanup runs.
            if (clear) BelvaTro.ShareContainer.OnRemoveNetwork(this.netId);
            Dispose();
        }

        public void Dispose()
        {
            Configuration.ToConsole("Network '{0}' disposing...", this.NetID);
            // The steps run in order: share types are cleared, P2PConnected is set to false (which
            // unregisters the open connection and may reset local share settings), then member
            // shares are disabled. Contacts are cleared last, because DisableAllShares walks the
            // contact list.
            this.sharetypes.Clear();
            this.P2PConnected = false;
            this.DisableAllShares();
            this.contacts.Clear();
            GC.Collect();
        }

        #region ***** Private *****

        private void ReInviteWindow(IContactBase contact)
        {
            // InviteStatus 0 re-invites by user id and 1 by e-mail address. Any other value queues
            // nothing. The notification goes onto the main thread manager's queue instead of being
            // shown here.
            if (contact.InviteStatus == 0)
            {
                UI.Utils.LocalInviteMemberNotification notific = new RallaLix.UI.Utils.LocalInviteMemberNotification();
                notific.network = Convert.ToInt32(this.netId);
                notific.username = contact.UserID;
                this.Owner.Owner.MainThreadManager.AddMessage(notific);
            }
            else if (contact.InviteStatus == 1)
            {
                UI.Utils.LocalInviteMemberByEmailNotification notific = new RallaLix.UI.Utils.LocalInviteMemberByEmailNotification();
                notific.network = Convert.ToInt32(this.netId);
                notific.username = contact.Email;
                this.Owner.Owner.MainThreadManager.AddMessage(notific);
            }
        }

        private void SwitchStatusXBoxConn(ShareNode slectednode)
        {
            // The node text is both the label and the state. X_on means sharing is off: clicking
            // enables the creator rule, connects to the owner's IP and relabels the node X_off.
            // X_off does the reverse and also disables every member's rule. Any other text changes
            // nothing.
            if (slectednode.Text == GAMETEXTSTATE.X_on)
            {
                xboxManager.EnableXboxShareForCreater(true);
                // GetIpByUserId returns an empty string when the owner is not among the contacts.
                BelvaTro.ShareContainer.XboxConnect( GetIpByUserId(NetworkOwner), NetID );

                slectednode.Text = GAMETEXTSTATE.X_off;
            }
            else if (slectednode.Text == GAMETEXTSTATE.X_off)
            {
                /* creater*/
                xboxManager.EnableXboxShareForCreater(false);
                /* clients */
                xboxManager.DisableXboxShareForMembers();

                BelvaTro.ShareContainer.XboxDisconnect( GetIpByUserId(NetworkOwner), NetID );
              
                slectednode.Text = GAMETEXTSTATE.X_on;
            }
        }

        private void SwitchStatusVPNConn(ShareNode slectednode)
        {
            // Only swaps the label. No rule is sent for VPN here.
            if (slectednode.Text == VPNTEXTSTATE.X_on)
                slectednode.Text = VPNTEXTSTATE.X_off;
            else if (slectednode.Text == VPNTEXTSTATE.X_off)
                slectednode.Text = VPNTEXTSTATE.X_on;
        }

        private void SwitchStatusXBoxConn(String userId)
        {
            // Only members with a virtual connection are toggled. If a user id appears more than
            // once, each matching node is toggled.
            foreach (MemberNode member in this.contacts)
            {
                if (member.UserID == userId && member.VirtualConn.IsVirtualConn)
                {
                    SwitchStatusXBoxConn(member.XBoxNode);
                }
            }
        }

        private void SwitchStatusVPNConn(String userId)
        {
            foreach (MemberNode member in this.contacts)
            {
                if (member.UserID == userId && member.VirtualConn.IsVirtualConn)
                {
                    SwitchStatusVPNConn(member.VPNNode);
                }
            }
        }

        /// <summary>
        /// Returns a new collection holding the given user's remote shares on this network whose
        /// numeric ShareType equals type. Type 2 is the kind XboxManager handles. The result is
        /// empty when nothing matches.
        /// </summary>
        private ShareCollection GetShares(String netId, String userId, Int32 type)
        {
            ShareCollection shares = new ShareCollection();

            foreach (IShareBase share in BelvaTro.ShareContainer.GetRemoteShares(userId, netId))
            {
                if (share.ShareType == type)
                {
                    shares.Add(share);
                }
            }

            return shares;
        }

        /// <summary>
        /// Adds this network to the share container's open-connection list, or removes it. It is
        /// called only from the P2PConnected setter, and only when the value actually changes.
        /// </summary>
        private void EnabledButton(Boolean IsConnected)
        {
            if (IsConnected)
            {
                BelvaTro.ShareContainer.AddOpeningConnToNetwork(this);
            }
            else
            {
                BelvaTro.ShareContainer.RemoveOpeningConnToNetwork(this);
            }
        }

        /// <summary>
        /// Returns the IP of the first contact with this id, or an empty string if there is none.
        /// </summary>
        private string GetIpByUserId(string userId)
        {
            foreach (MemberNode member in this.contacts)
            {

                if( userId == member.UserID )
                {
                    return member.IP; 
                }
            }
            return String.Empty;
        }

        private void SetVpnRules(String userId, Boolean enable)
        {
            BelvaTro.ShareContainer.SetVpnRule(userId, this.netId, enable, false);
        }

        private void SetFileRules(String userId, Boolean enable)
        {
            BelvaTro.ShareContainer.SetFileRule(userId, this.netId, enable, false);
        }

        /// <summary>
        /// For the owner's own node, it turns off the creator rule and every member rule and clears
        /// the remote share contact state. For any other member, it disables that member's rule
        /// with indirection set, but only when the local user is not the owner. When the local user
        /// is the owner, nothing is done for other members.
        /// </summary>
        private void DisableAllShares(MemberNode member)
        {
            if (member.UserID == this.NetworkOwner)
            {
                xboxManager.EnableXboxShareForCreater(false);
                xboxManager.DisableXboxShareForMembers();
                xboxManager.ResetRemoteShareSettings(member.UserID);
                return;
            }
            if (this.NetworkOwner != DalvaViaConfiguration.Instance.UserSettings.Name)
            {
                xboxManager.EnableXboxShareForMember(member.UserID, false, true);
            }
        }

        /// <summary>
        /// Applies the per-member reset to every contact. Dispose relies on this running before
        /// contacts are cleared.
        /// </summary>
        private void DisableAllShares()
        {
            foreach (MemberNode member in this.contacts)
            {
                DisableAllShares(member);
            }
        }

        private void CreateLink(IContactBase contact)
        {
            // The link is written into the container's remote folder. It is named after the
            // contact's friendly name and points at the UNC root of the contact's IP.
            string path = BelvaTro.ShareContainer.GetRemoteFolder(Resources.APP_SHARES);
            String filename = contact.GetFriendlyName();
            String desc = "Contoso Ltd";
            // The file-owner field stores the local user's "name:password" pair, encrypted
            // symmetrically with Configuration.CryptPswd.
            String fileOwner = Crypt.Encrypt_Symmetric(String.Format("{0}:{1}",
                 DalvaViaConfiguration.Instance.UserSettings.Name,
                 DalvaViaConfiguration.Instance.UserSettings.Password), Configuration.CryptPswd);
            String target = String.Format(@"\\{0}\", contact.IP);
            int number = 0;

            // Only the un-numbered name is checked for an existing link of this user. If a link
            // exists, nothing is written.
            if (!IsLink(path, filename, contact.UserID))
            {
                SaveLink(ref number, path, filename, desc, fileOwner, contact.UserID, target);
            }
        }

        /// <summary>
        /// Saves under the first free name by retrying recursively with a "#n" suffix. Example: if
        /// "Host" exists, it retries as "Host#1". If that also exists, "#1" is stripped and it
        /// retries as "Host#2". There is no depth limit; the recursion stops at the first name that
        /// does not exist.
        /// </summary>
        static void SaveLink(ref int number, string folderName, string filename, string description, string fileowner,
            String UserID, string target)
        {
            using (LinkCreater creater = new LinkCreater(folderName, filename, description, fileowner, UserID, target))
            {
                if (!creater.Exists())
                {
                    creater.Save();
                    return;
                }

                // Replace removes every occurrence of the current suffix, so a name that already
                // contains that text loses it too.
                filename = filename.Replace(String.Format("#{0}", number), "");
                number++;
                filename = String.Format("{0}#{1}", filename, number);
            }
            // The recursive call happens after the using block, so each LinkCreater is disposed
            // before the next name is tried.
            SaveLink(ref number, folderName, filename, description, fileowner, UserID, target);
        }

        static Boolean IsLink(string folderName, string filename, String UserID)
        {
            using (LinkCreater creater = new LinkCreater(folderName, filename))
            {
                return creater.Exists(UserID);
            }
        }

        /// <summary>
        /// Scans every file in the remote shares folder. It deletes each file that LinkCreater
        /// recognises as an existing link belonging to this contact, so numbered copies are removed
        /// as well.
        /// </summary>
        private void RemoveLink(IContactBase contact)
        {
            string path = BelvaTro.ShareContainer.GetRemoteFolder(Resources.APP_SHARES);
            string[] files = Directory.GetFiles(path);

            foreach (String file in files)
            {
                using (LinkCreater creater = new LinkCreater(file))
                {
                    if (creater.Exists() && creater.IsUser(contact.UserID))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        #endregion

        public void ConnectedXbox(String userId)
        {
            // userId is not consulted here. Member rules are enabled only if every active
            // ext-contact of the owner's type-2 shares who is also a contact has a virtual
            // connection. Otherwise a warning window is shown.
            if (xboxManager.VrfyConnectBetweenUsers())
            {
                xboxManager.EnableXboxShareForMembers(true);
                return;
            }

            SafetyWindowShower<ConnectionErrorForm> window = new SafetyWindowShower<ConnectionErrorForm>();
            window.Show(null, TypeIcon.Exclamation, 
                Resources.DEFAULT_CAPTION, Resources.WARNING_XBOX_CONNECTION);
        }

        public void ClientConnectedXbox(String userId)
        {
            // Tells the other active Xbox members that this user connected.
            xboxManager.OnNotifyAllXboxMembers(userId, true);
        }

        public void ClientDisconnectedXbox(String userId)
        {
            // Tells the other active Xbox members that this user disconnected.
            xboxManager.OnNotifyAllXboxMembers(userId, false);
        }

        public void ClientWasConnectedXbox(String userId)
        {
            // Enables this member's rule with indirection set.
            xboxManager.EnableXboxShareForMember(userId, true, true);
        }

        public void ClientWasDisconnectedXbox(String userId)
        {
            // Disables this member's rule with indirection set.
            xboxManager.EnableXboxShareForMember(userId, false, true);
        }

        public void ChangeShareState(String userId)
        {
            // Handles only virtually connected members. A link is created first, then the member's
            // type-2 remote shares and its Xbox node decide the branch: shares present and node
            // off enables the node; shares present and node on prunes the user list; no shares and
            // node on disables the node. No shares and node off does nothing.
            foreach (MemberNode member in this.contacts)
            {
                if (member.UserID == userId && member.VirtualConn.IsVirtualConn)
                {

                    CreateLink(member);
                    
                    // GetShares asks the container again on every branch test, so up to three
                    // queries run per member.
                    if (GetShares(this.netId, userId, 2).Count > 0 && !member.IsEnabledChildeNode(DEFAULTID.XBox) )
                    {
                        Configuration.ToConsole("Enable xbox share for {0}, network owner is {1} ", userId, NetworkOwner );
                        member.EnableXbox(true);
                        if (AutoConnect)
                        {
                            SwitchStatusXBoxConn(member.XBoxNode);
                        }
                    }
                    else if (GetShares(this.netId, userId, 2).Count > 0 && member.IsEnabledChildeNode(DEFAULTID.XBox))
                    {
                        Configuration.ToConsole("Verifing of users list ( Xbox share {0}), network owner is {1} ", userId, NetworkOwner );

                        xboxManager.VerifyListUser();
                    }
                    else if (GetShares(this.netId, userId, 2).Count == 0 && member.IsEnabledChildeNode(DEFAULTID.XBox))
                    {
                         /* reset rules */

                        if (member.IsCheckedXBOXNode())
                        {
                            // The creator and member rules are reset only if the Xbox node was
                            // checked. The node itself is disabled in either case.
                            Configuration.ToConsole(" EnableXboxShareForCreater & DisableXboxShareForMembers, network owner is {1} ", userId, NetworkOwner);
                            xboxManager.EnableXboxShareForCreater(false);
                            xboxManager.DisableXboxShareForMembers();
                        }

                        member.EnableXbox(false);
                    }
                }
            }
        }

        public void ChangeStatus(String userId, Int32 status, ICollection<IBaseNode> nodes)
        {
            // Nodes are added only on a 0→1 change and cleared only on a 1→0 change. The status is
            // stored on every call, even when it has another value. The same nodes collection is
            // added to every matching member.
            foreach (MemberNode member in this.contacts)
            {
                if (member.UserID == userId)
                {
                    /* create nodes */
                    if (status == 1 && member.Status == 0)
                    {
                        member.Nodes.AddRange(nodes);
                    }
                    /* clear nodes */
                    else if (status == 0 && member.Status == 1)
                    {
                        member.Nodes.Clear();
                    }

                    member.Status = status;
                }
            }
        }

        public void ChangeConnectionStatus(String userId, P2PCONN_STATUS connStatus, String ip)
        {
            // Delegates with remove set to false.
            ChangeConnectionStatus(userId, connStatus, ip, false);
        }

        public void ChangeConnectionStatus(String userId, P2PCONN_STATUS connStatus, String ip, Boolean remove)
        {
            foreach (MemberNode member in this.contacts)
            {
                if (member.UserID == userId)
                {
                    // The IP is stored before any branch runs, so GetIpByUserId sees the new
                    // address on every status.
                    member.IP = ip;
                    /* enable controls */
                    if (connStatus == P2PCONN_STATUS.Direct && this.P2PConnected)
                    {
                        BelvaTro.ShareContainer.InitilizeRemoteShare(ip, this.netId);
                        member.EnableNode();

                        member.EnableFileShare(false);
                        member.EnableXbox(false);
                        member.EnableWMedia(false);
                    }
                    
                    /* disable controls */
                    if (connStatus == P2PCONN_STATUS.TurnExe || connStatus == P2PCONN_STATUS.HTTP)
                    {
                        DisableAllShares(member);
                        member.DisableNode(connStatus);
                    }
                   
                    // Losing the connection is acted on only while P2PConnected is set. In that
                    // case the Xbox members are also notified. A Direct status while not connected
                    // only updates the IP.
                    if (connStatus == P2PCONN_STATUS.NoConn && this.P2PConnected)
                    {
                        DisableAllShares(member);
                        member.DisableNode(connStatus);

                        xboxManager.Notifyp2pDosconnected(userId);
                    }
                }
            }
        }

        public string ToXml()
        {
            // Produces, for example, <Network
            // NetId="7"><AutoConnection>True</AutoConnection><ShareType
            // Type="X_BOX">…</ShareType>…</Network>. The name and owner are not written, and
            // FromXml ignores NetId.
            XmlDocument xml = new XmlDocument();

            XmlElement xRoot = xml.CreateElement("Network");
            xRoot.SetAttribute("NetId", this.NetID);

            XmlElement xAuto = xml.CreateElement("AutoConnection");
            xAuto.InnerText = this.AutoConnect.ToString();
            xRoot.AppendChild(xAuto);

            XmlElement xShareType;
            foreach (ShareType type in this.ShareTypes)
            {
                xShareType = xml.CreateElement("ShareType");
                xShareType.SetAttribute("Type", type.TypeOfShare.ToString());
                xShareType.InnerText = Convert.ToString(type.IsPermissions);
                xRoot.AppendChild(xShareType);
            }

            xml.AppendChild(xRoot);

            return xml.OuterXml;
        }

        public void FromXml(string xmlString)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(xmlString);

            // Share types are applied inside the AutoConnection loop, so a document without an
            // AutoConnection element changes nothing at all.
            XmlNodeList xConfigs = xml.GetElementsByTagName("AutoConnection");

            foreach (XmlNode root in xConfigs)
            {
                this.AutoConnect = Boolean.Parse(root.InnerText);
                xConfigs = xml.GetElementsByTagName("ShareType");

                foreach (XmlNode sharenode in xConfigs)
                {
                    foreach (ShareType type in this.ShareTypes)
                    {
                        // A ShareType element whose Type matches no enum name is ignored. One
                        // without a Type attribute makes the indexer return null, and the
                        // InnerText access throws.
                        if (type.TypeOfShare.ToString() == sharenode.Attributes["Type"].InnerText)
                        {
                            type.IsPermissions = Boolean.Parse(sharenode.InnerText);
                        }
                    }
                } 
            }
        }

        #region ***** Properties *****

        public Boolean IsRanAutoConn
        {
            get { return this.isRanAutoConn; }
            set { this.isRanAutoConn = value;}
        }

        public String NetID
        {
            get { return this.netId; }
            set { this.netId = value; }
        }

        public String NetworkName
        {
            get { return this.netName; }
            set { this.netName = value; }
        }

        public String FullNetworkName
        {
            // Returns netName as processed by StringUtils.TruncateNetworkName.
            get { return StringUtils.TruncateNetworkName(this.netName); }
        }

        public String NetworkOwner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        public Boolean P2PConnected
        {
            get { return this.p2pconected; }
            set
            {
                // Setting the same value again does nothing. The open-connection registration is
                // updated before the new value is stored.
                if (this.p2pconected != value)
                {
                    this.EnabledButton(value);
                    this.p2pconected = value;

                    if (!p2pconected)
                    {
                        // When the flag is turned off, active local share entries are reset.
                        // XboxManager does this only when the local user owns the network.
                        xboxManager.ResetLocalShareSettings();
                    }
                }
            }
        }

        public ContactCollection Contacts
        {
            // Returns the live collection. XboxManager reads it through INetworkBase on each call.
            get { return this.contacts; }
        }

        public List<ShareType> ShareTypes
        {
            get { return this.sharetypes; }
        }

        public Boolean AutoConnect
        {
            get { return this.autoConnect; }
            set { this.autoConnect = value; }
        }

       #endregion
    }

    /// <summary>
    /// Sends the type-2 share rules for one network through BelvaTro.ShareContainer. It finds
    /// shares through the owner's id and reads the network's contacts. The parameterless
    /// constructor leaves network null, and every method dereferences it.
    /// </summary>
    public class XboxManager 
    {
        private RallaLix.Model.INetworkBase network;

        public XboxManager()
        {
        }

        public XboxManager(RallaLix.Model.INetworkBase network)
        {
            this.network = network;
        }
        /// <summary>
        /// Управляет настройками вещания сервера Xbox.
        /// </summary>
        /// <param name="enable">Разрешить (true) / Запретить (false) вещать.</param>
        public void EnableXboxShareForCreater(Boolean enable)
        {
            // One rule per remote type-2 share of the owner. If the owner has no such share,
            // nothing is sent.
            foreach (IShareBase share in GetRemoteShares())
            {
                BelvaTro.ShareContainer.SetXBoxRule(this.network.NetworkOwner, this.network.NetID, enable, false, share);
            }
        }

        /// <summary>
        /// Управляет настройками приема для клиентов Xbox.
        /// </summary>
        /// <param name="userId">Логин клиента.</param>
        /// <param name="enable">Разрешить (true) / Запретить (false) прием.</param>
        /// <param name="indirection">Исключить (true)/ Не исключать (false)</param>
        public void EnableXboxShareForMember(String userId, Boolean enable, Boolean indirection)
        {
            // As for the creator, one rule per owner share, but for the given user and with the
            // caller's indirection flag.
            foreach (IShareBase share in GetRemoteShares())
            {
                BelvaTro.ShareContainer.SetXBoxRule(userId, this.network.NetID, enable, indirection, share);
            }
        }


        public void EnableXboxShareForMembers(Boolean enable)
        {
            foreach (IShareBase share in GetRemoteShares())
            {
                // Only ext-contacts with a non-null value count as active. The local user is
                // skipped.
                foreach (DictionaryEntry user in share.ExtContacts)
                {
                    if (user.Value != null && user.Key.ToString() != DalvaViaConfiguration.Instance.UserSettings.Name)
                        BelvaTro.ShareContainer.SetXBoxRule(user.Key.ToString(), this.network.NetID, enable, false, share);
                }
            }
        }

        public void DisableXboxShareForMembers()
        {
            // Covers every user the container lists for this network, including the owner. It
            // passes a null share and indirection set.
            foreach (String userId in BelvaTro.ShareContainer.GetUserList( this.network.NetID ))
            {
                BelvaTro.ShareContainer.SetXBoxRule(userId, this.network.NetID, false, true, null);      
            }
        }

        /// <summary>
        /// For each owner share, a listed user other than the owner who is absent from that share's
        /// Contacts gets the rule turned off. With several shares, being missing from any one of
        /// them is enough.
        /// </summary>
        public void VerifyListUser()
        {
            foreach (IShareBase share in GetRemoteShares())
            {
                foreach (String userId in BelvaTro.ShareContainer.GetUserList(this.network.NetID))
                {
                    if (userId != this.network.NetworkOwner)
                    {
                        Boolean isExist = false;

                        foreach (String contact in share.Contacts)
                        {
                            if (userId == contact)
                            {
                                isExist = true;
                            }
                        }

                        if(!isExist)
                        {
                            BelvaTro.ShareContainer.SetXBoxRule(userId, this.network.NetID, false, true, null);
                        }
                    }
                }
            }
        }

        public ShareCollection GetRemoteShares()
        {
            // Keeps only non-null shares of type 2 among the owner's remote shares.
            ShareCollection shares = new ShareCollection();

            foreach (IShareBase share in BelvaTro.ShareContainer.GetRemoteShares(this.network.NetworkOwner, this.network.NetID))
            {
                if (share != null && share.ShareType == 2)
                {
                    shares.Add(share);
                }
            }

            return shares;
        }

        public ShareCollection GetLocalShares()
        {
            return BelvaTro.ShareContainer.GetLocalShare(this.network.NetID, 2);
        }


        public Boolean VrfyConnectBetweenUsers()
        {
            // Returns false at the first active ext-contact that is also a contact without a
            // virtual connection. Otherwise it returns true, including when there are no shares.
            foreach (IShareBase share in GetRemoteShares())
            {
                foreach (DictionaryEntry user in share.ExtContacts)
                {
                    foreach (IContactBase member in this.network.Contacts)
                    {
                        if ((String)user.Key == member.UserID && user.Value != null && !member.VirtualConn.IsVirtualConn)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public void OnNotifyAllXboxMembers(String userId, Boolean isConn)
        {
            // Sends to the IP of each active local-share ext-contact that is a known contact,
            // except the user being reported. A user listed in several shares is notified once per
            // share.
            foreach (IShareBase share in GetLocalShares())
            {
                foreach (DictionaryEntry user in share.ExtContacts)
                {
                    foreach (IContactBase contact in this.network.Contacts)
                    {
                        if ((String)user.Key != userId && user.Value != null && contact.UserID == (String)user.Key)
                        {
                            BelvaTro.ShareContainer.NotifyFromXbox(contact.IP, this.network.NetID, userId, isConn);
                            Configuration.ToConsole("Notify other user: {0}", contact.UserID);
                        }
                    }
                }
            }
        }

        public void Notifyp2pDosconnected(String userId)
        {
            // Acts only on the owner's side. The user's entry is set to null first, so it counts
            // as inactive before the others are told.
            if (this.network.NetworkOwner == DalvaViaConfiguration.Instance.UserSettings.Name)
            {
                foreach (IShareBase share in GetLocalShares())
                {
                    share.ExtContacts[userId] = null; 
                }
                OnNotifyAllXboxMembers(userId, false);
            }
        }

        public void ResetLocalShareSettings()
        {
            if (this.network.NetworkOwner == DalvaViaConfiguration.Instance.UserSettings.Name)
            {
                foreach (IShareBase share in GetLocalShares())
                {
                    // Walks an ArrayList copy of the share's contacts. Entries are set to null
                    // rather than removed, so the keys remain but fail the Value != null checks
                    // used elsewhere.
                    foreach (String userId in new ArrayList(share.Contacts))
                    {
                        share.ExtContacts[userId] = null;
                    }
                }
            }
        }


        public void ResetRemoteShareSettings(String userId)
        {
            // Acts only on a member's side, and only when the reset is for the owner. It empties
            // the ext-contacts of the owner's remote shares.
            if (this.network.NetworkOwner != DalvaViaConfiguration.Instance.UserSettings.Name)
            {
                if (userId == network.NetworkOwner)
                {
                    foreach (IShareBase share in GetRemoteShares())
                    {
                        share.ExtContacts.Clear();
                    }
                }
            }
        }
    }
}
