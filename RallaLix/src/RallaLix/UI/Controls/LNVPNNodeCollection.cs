/*
 * Models the contact tree: each MemberNode holds one contact's details, a caption and a
 * NodeCollection of ShareNode children told apart by their DEFAULTID ids (File, WMedia, XBox). The
 * WMedia and XBox children signal on or off by whether their caption equals the X_on string of
 * VPNTEXTSTATE or GAMETEXTSTATE. Every MemberNode owns a VirtualP2PConn created for its user id,
 * which records status, state and task. When its virtual flag or task changes in certain ways, it
 * adjusts the counters of the ReallyP2PConn entry with the same user id in the static
 * ReallyP2PConnMap. Those calls, and EnableNode, look the entry up without a null check, so
 * ReallyP2PConnMap.AddUser must already have run for that user id. MemberNode and VirtualP2PConn
 * save and restore a subset of their fields through ISerializable.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using RallaLix.Model;
using RallaLix.Model.Collection;
using RallaLix.Model.Beans;
using RallaLix.Model.Beans.Colections;
using RallaLix.Model.utils;
using ObdaRa;

namespace RallaLix.UI.Controls
{
    using Utils = ObdaRa.Utils;

    /// <summary>
    /// Caption pair for the WMedia child: X_on is what the node shows while not connected, and
    /// IsCheckedVPNNode reads any other caption as connected.
    /// </summary>
    public abstract class VPNTEXTSTATE
    {
        public static string X_on
        {
            get 
            {
                return "Connect to computer";
            }
        }
        public static string X_off
        {
            get 
            {
                return "Disconnect from computer";
            }
        }
    }
    /// <summary>
    /// Same kind of caption pair for the XBox child, read by IsCheckedXBOXNode and put back by
    /// EnableXbox(false).
    /// </summary>
    public abstract class GAMETEXTSTATE
    {
        public static string X_on
        {
            get 
            {
                return "Connect to game server";
            }
        }
        public static string X_off
        {
            get 
            {
                return "Disconnect from game server";
            }
        }
    }
    /// <summary>
    /// Tree node for one contact; its child share nodes live in Nodes and its connection
    /// bookkeeping in virtualConn.
    /// </summary>
    [Serializable()]
    public class MemberNode : IContactBase, ISerializable, IDisposable, IBaseNode
    {
        /// <summary>
        /// Invite status; OnChangeStatus compares it with MemberInviteStatus.Pending to choose the
        /// caption.
        /// </summary>
        private int invsts = 0;

        private string userID = string.Empty;

        private string alias = string.Empty;

        private string firstName = string.Empty;

        private string lastName = string.Empty;

        private string eml = string.Empty;

        /// <summary>
        /// Starts as Enabled; DisableNode returns at once while it is Disabled.
        /// </summary>
        private int sts = (int)MemberNodeStatus.Enabled;

        /// <summary>
        /// Created in every constructor for the node's user id and replaced by ChangeUserId;
        /// IsConnected reads its virtual flag.
        /// </summary>
        private IVirtualP2PConn virtualConn;

        private string ip = string.Empty;

        /// <summary>
        /// Backing value of Text; EnableNode, DisableNode, ChangeUserId and OnChangeStatus
        /// overwrite it with name-based captions.
        /// </summary>
        private string caption = string.Empty;

        private bool enableNode;

        /// <summary>
        /// Overwritten from virtualConn on every read of IsConnected, so a value given to the
        /// setter lasts only until the next read.
        /// </summary>
        private bool isConnected = false;

        /// <summary>
        /// this class stores childs of the node
        /// </summary>
        public NodeCollection Nodes;
        
        /// <summary>
        /// Assigned only through the Parent setter; nothing in this class sets it.
        /// </summary>
        private IBaseNode parent;
        /// <summary>
        /// the font color is used by the tree node manageer
        /// when it changes the status of the node
        /// </summary>
        private System.Drawing.Color fontColor;
        
        /// <summary>
        /// cunstructor of the member node
        /// </summary>
        /// <param name="nodeId">the unique node id</param>
        /// <param name="text">the text of the node</param>
        public MemberNode(string nodeId, string text)
        {
            // Name, email and alias stay empty, Status stays Enabled and InviteStatus stays 0.
            this.userID = nodeId;

            this.virtualConn = new VirtualP2PConn(userID);

            this.caption = text;

            this.Nodes = new NodeCollection();
        }

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so OnChangeStatus does not
        /// run and the caption is exactly text.
        /// </summary>
        public MemberNode(IContactBase contact, string text)
        {
            this.userID = contact.UserID;
            this.firstName = contact.FirstName;
            this.lastName = contact.LastName;
            this.eml = contact.Email;
            this.sts = contact.Status;
            this.invsts = contact.InviteStatus;
            this.alias = contact.Alias;

            this.virtualConn = new VirtualP2PConn(userID);

            this.caption = text;

            this.Nodes = new NodeCollection();
        }

        /// <summary>
        /// Unlike the first two constructors, this one leaves the caption empty, and InviteStatus
        /// stays 0.
        /// </summary>
        public MemberNode(string userid, string uAlias, string fname, string lname, string email, int status)
        {
            this.userID = userid;
            this.firstName = fname;
            this.lastName = lname;
            this.eml = email;
            this.sts = status;
            this.alias = uAlias;

            this.virtualConn = new VirtualP2PConn(userID);

            this.Nodes = new NodeCollection();
        }

        /// <summary>
        /// Same as the previous constructor but also takes the invite status.
        /// </summary>
        public MemberNode(string userid, string uAlias, string fname, string lname, string email, int status, int inviteStatus)
        {
            this.userID = userid;
            this.firstName = fname;
            this.lastName = lname;
            this.eml = email;
            this.sts = status;
            this.invsts = inviteStatus;
            this.alias = uAlias;

            this.virtualConn = new VirtualP2PConn(userID);

            this.Nodes = new NodeCollection();
        }

        /// <summary>
        /// The user id comes from contact.username; the contact's userStatus becomes InviteStatus
        /// through Convert.ToInt32, while the status argument becomes Status.
        /// </summary>
        public MemberNode(VellaVel.Contact contact, int status)
        {
            this.userID = contact.username;
            this.firstName = contact.fname;
            this.lastName = contact.lname;
            this.eml = contact.email;
            this.sts = status;
            this.alias = contact.alias;
            this.invsts = Convert.ToInt32(contact.userStatus);

            this.virtualConn = new VirtualP2PConn(userID);

            this.Nodes = new NodeCollection();
        }

        /// <summary>
        /// Only contact fields and the connection object are restored; caption, IP, parent, font
        /// colour and the enabled flag keep their defaults, and Nodes starts empty, so child share
        /// nodes must be added again. The IsConnected entry written by GetObjectData is not read.
        /// </summary>
        protected MemberNode(SerializationInfo info, StreamingContext context)
        {
            this.userID = info.GetString("UserID");
            this.alias = info.GetString("Alias");
            this.firstName = info.GetString("FirstName");
            this.lastName = info.GetString("LastName");
            this.eml = info.GetString("Email");
            // GetObjectData stored Status and InviteStatus as strings; GetInt32 converts them
            // back, e.g. "1" to 1.
            this.sts = info.GetInt32("Status");
            this.invsts = info.GetInt32("InviteStatus");
            // The stored value is rebuilt by the VirtualP2PConn deserialization constructor, and
            // the cast requires that type.
            this.virtualConn = (VirtualP2PConn)info.GetValue("VirtualConn", typeof(VirtualP2PConn));
            this.Nodes = new NodeCollection();
        }

        public string UserID
        {
            get
            {
                return this.userID;
            }
            set
            {
                this.userID = value;
            }
        }

        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                this.firstName = value;
            }
        }

        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                this.lastName = value;
            }
        }

        /// <summary>
        /// Always joins with one space, so an empty part leaves a stray space, e.g. "A" and "" give
        /// "A "; GetFriendlyName avoids this by checking both parts first.
        /// </summary>
        public string FullName
        {
            get 
            {
                return string.Format("{0} {1}",
                         this.firstName, this.lastName);
            }
        }

        public string Email
        {
            get
            {
                return this.eml;
            }
            set
            {
                this.eml = value;
            }
        }

        public int Status
        {
            get
            {
                return this.sts;
            }
            set
            {
                // Stored before OnChangeStatus runs, so that method sees the new value and may
                // change the caption as a side effect.
                this.sts = value;

                OnChangeStatus();
            }
        }

        public int InviteStatus
        {
            get
            {
                return this.invsts;
            }
            set
            {
                this.invsts = value;
            }
        }

        public IVirtualP2PConn VirtualConn
        {
            get
            {
                return virtualConn;
            }
        }

        public string IP
        {
            get
            {
                return this.ip;
            }
            set
            {
                this.ip = value;
            }
        }

        public bool IsConnected
        {
            get
            {
                // The assignment inside the return refreshes the field from the connection's
                // virtual flag and returns that value.
                return this.isConnected = virtualConn.IsVirtualConn;
            }
            set
            {
                this.isConnected = value;
            }
        }

        public string Alias
        {
            get
            {
                return this.alias;
            }
            set
            {
                if (this.alias != value)
                {
                    this.alias = value;
                }
            }
        }

        /// <summary>
        /// this method checks whether the enable share child node
        /// </summary>
        /// <param name="id">the id of the part of a member node</param>
        public bool IsEnabledChildeNode(string id)
        {
            // Returns the enabled flag of the first ShareNode child with this id; a missing child
            // also gives false.
            foreach (IBaseNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == id)
                {
                    return ((ShareNode)node).EnabledNode;
                }
            }
            return false;
        }

        /// <summary>
        /// this method checks whether the VPN node is connected
        /// </summary>
        /// <returns></returns>
        public bool IsCheckedVPNNode()
        {
            // Only the first WMedia child counts: a caption equal to VPNTEXTSTATE.X_on means not
            // connected, any other caption (such as X_off) means connected, and no WMedia child
            // gives false.
            foreach (IBaseNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.WMedia)
                {
                    if (node.Text == VPNTEXTSTATE.X_on)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// this method checks whether the xbox node is connected
        /// </summary>
        /// <returns></returns>
        public bool IsCheckedXBOXNode()
        {
            // Same rule for the first XBox child, using GAMETEXTSTATE.X_on.
            foreach (IBaseNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.XBox)
                {
                    if (node.Text == GAMETEXTSTATE.X_on)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// this method enables the file share node
        /// </summary>
        /// <param name="enable">a state of the node</param>
        public void EnableFileShare(bool enable)
        {
            // Unlike the lookups, this sets every File child, not just the first one found.
            foreach (IBaseNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.File)
                {
                    ((ShareNode)node).EnabledNode = enable;
                }
            }
        }

        /// <summary>
        /// this method enables the VPN node
        /// </summary>
        /// <param name="enable">a state of the node</param>
        public void EnableWMedia(bool enable)
        {
            foreach (IBaseNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.WMedia)
                {
                    ((ShareNode)node).EnabledNode = enable;
                    // Disabling also resets the caption to X_on, so IsCheckedVPNNode reports false
                    // afterwards; enabling leaves the caption untouched.
                    if (enable == false)
                    {
                        node.Text = VPNTEXTSTATE.X_on;
                    }
                }
            }
        }

        /// <summary>
        /// this method enables the xbox node
        /// </summary>
        /// <param name="enable">a state of the node</param>
        public void EnableXbox(bool enable)
        {
            foreach (IBaseNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.XBox)
                {
                    ((ShareNode)node).EnabledNode = enable;
                    // Disabling puts the caption back to GAMETEXTSTATE.X_on, so IsCheckedXBOXNode
                    // then reports false.
                    if (enable == false)
                    {
                        node.Text = GAMETEXTSTATE.X_on;
                    }
                }
            }
        }

        /// <summary>
        /// this method enables and changes state of a node
        /// </summary>
        public void EnableNode()
        {
            this.EnabledNode = true;
            // GetConn returns null for a user id not in ReallyP2PConnMap, which makes this line
            // throw a NullReferenceException. Both branches give the caption "First Last [IP]" and
            // status CONNECTED; with an empty IP the caption is e.g. "A B []".
            if (ReallyP2PConnMap.GetConn(this.UserID).IsProxy == true)
            {
                this.caption = string.Format("{0} {1} [{2}]",
                    this.FirstName, this.LastName, this.IP);
                this.virtualConn.ConnStatus = P2PCONN_STATUS.CONNECTED;
            }
            else
            {
                this.caption = string.Format("{0} {1} [{2}]",
                    this.FirstName, this.LastName, this.IP);
                this.virtualConn.ConnStatus = P2PCONN_STATUS.CONNECTED;
            }
        }

        /// <summary>
        /// this method disables the member node
        /// </summary>
        public void DisableNode(P2PCONN_STATUS status)
        {
            // A Disabled contact is left entirely alone: caption, connection status and child
            // nodes keep their values.
            if (this.sts == (int)MemberNodeStatus.Disabled)
            {
                return;
            }
            this.EnabledNode = false;
            // DISCONNECTED gives e.g. "A B [offline]"; any other status drops the bracket, giving
            // "A B"; the status is stored in both cases.
            if (status == P2PCONN_STATUS.DISCONNECTED)
            {
                this.caption = string.Format("{0} {1} [{2}]",
                    this.FirstName, this.LastName, "offline");
                this.virtualConn.ConnStatus = status;
            }
            else
            {
                this.caption = string.Format("{0} {1}",
                    this.FirstName, this.LastName);
                this.virtualConn.ConnStatus = status;
            }
            // Child share nodes are switched off after the caption is set; the WMedia and XBox
            // captions also go back to their X_on text.
            EnableFileShare(false);
            EnableWMedia(false);
            EnableXbox(false);
        }

        public void ChangeUserId(IContactBase contact)
        {
            // The node is rebound to another contact. Status goes through its setter, so
            // OnChangeStatus runs, but against the previous InviteStatus because that is assigned
            // afterwards; any caption it sets is replaced below.
            this.UserID = contact.UserID;
            this.FirstName = contact.FirstName;
            this.LastName = contact.LastName;
            this.Email = contact.Email;
            this.Status = contact.Status;
            this.InviteStatus = contact.InviteStatus;
            this.Alias = contact.Alias;
            // The new connection object starts with status CONNECTING, task NONE and the virtual
            // flag false.
            this.virtualConn = new VirtualP2PConn(contact.UserID);

            // Ends disabled with a caption such as "A B (not joined)", whatever Status is.
            this.EnabledNode = false;
            this.caption = string.Format("{0} {1} (not joined)",
                this.FirstName, this.LastName);
        }

        public string GetFriendlyName()
        {
            // The full name is used only when both parts are non-empty; otherwise the alias, then
            // the user id, is passed through StringUtils.TruncateUserID. E.g. first name set, last
            // name empty and alias empty yields the truncated user id.
            if (StringUtils.IsEmpty(firstName) || StringUtils.IsEmpty(lastName))
            {
                if (StringUtils.IsEmpty(Alias))
                {
                    return StringUtils.TruncateUserID(userID);
                }
                else
                {
                    return StringUtils.TruncateUserID(Alias);
                }
            }
            else
            {
                return FullName;
            }
        }

        private void OnChangeStatus()
        {
            // Only a Pending invite changes the caption: Disabled gives "A B (not joined)",
            // Enabled gives "A B"; every other status and invite combination keeps the current
            // caption.
            if (Status == (int)MemberNodeStatus.Disabled && invsts == (int)MemberInviteStatus.Pending)
            {
                caption = string.Format("{0} {1} (not joined)",
                        this.FirstName, this.LastName);
            }
            else if (Status == (int)MemberNodeStatus.Enabled && invsts == (int)MemberInviteStatus.Pending)
            {
                caption = string.Format("{0} {1}",
                        this.FirstName, this.LastName);
            }
        }

        #region images and text indexes for icons

        /// <summary>
        /// The body is empty; Nodes and the connection object are left as they are.
        /// </summary>
        public void Dispose()
        {
            
        }
        #endregion

        #region ITreeNode Members
        
        /// <summary>
        /// accessor
        /// </summary>
        public bool EnabledNode
        {
            get
            {
                return this.enableNode;
            }
            set
            {
                if (this.enableNode != value)
                {
                    this.enableNode = value;
                }
            }
        }

        public string Text
        {
            get
            {
                return caption;
            }
            set
            {
                if (this.caption != value)
                {
                    this.caption = value;
                }
            }
        }

        public IBaseNode Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public System.Drawing.Color FontColor
        {
            get
            {
                return this.fontColor;
            }
            set
            {
                this.fontColor = value;
            }
        }

        #endregion

        /// <summary>
        /// this property returns the file share node
        /// </summary>
        public ShareNode FileShareNode
        {
            get
            {
                // Returns the first File child or null, so callers must check for null.
                foreach (IBaseNode node in Nodes)
                {
                    if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.File)
                    {
                        return (ShareNode)node;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// this property returns the xbox node
        /// </summary>
        public ShareNode XBoxNode
        {
            get
            {
                // Returns the first XBox child or null.
                foreach (IBaseNode node in Nodes)
                {
                    if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.XBox)
                    {
                        return (ShareNode)node;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// this property returns the VPN node
        /// </summary>
        public ShareNode VPNNode
        {
            get
            {
                // Returns the first WMedia child or null.
                foreach (IBaseNode node in Nodes)
                {
                    if (node is ShareNode && ((ShareNode)node).Id == Utils.DEFAULTID.WMedia)
                    {
                        return (ShareNode)node;
                    }
                }
                return null;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// The Demand requires callers up the stack to hold serialization formatter permission.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("UserID", UserID);
            info.AddValue("Alias", Alias);
            info.AddValue("FirstName", FirstName);
            info.AddValue("LastName", LastName);
            info.AddValue("Email", Email);
            info.AddValue("Status", Status.ToString());
            info.AddValue("InviteStatus", InviteStatus.ToString());
            // Stored with the declared type VirtualP2PConn, matching the cast made on restore.
            info.AddValue("VirtualConn", VirtualConn, typeof(VirtualP2PConn));
            // Reading IsConnected here also refreshes isConnected from the connection; this entry
            // is written but never read back.
            info.AddValue("IsConnected", IsConnected);
        }

        #endregion

    }
    /// <summary>
    /// this class represent virtual p2p connection
    /// objects of this class is used for identification
    /// connection state and connection status
    /// </summary>
    [Serializable()]
    public class VirtualP2PConn : IVirtualP2PConn, ISerializable
    {
        /// <summary>
        /// the following column is used in a summ
        /// for avoiding of an empty save iteration
        /// </summary>
        private int checkSumm = 0;
        /// <summary>
        /// true if it is a virtual connection
        /// </summary>
        private bool isVrtConn = false;
        /// <summary>
        /// stores the user ids
        /// </summary>
        private string userId = string.Empty;
        /// <summary>
        /// stores the name of the current connection status
        /// </summary>
        private P2PCONN_STATUS connStatus = P2PCONN_STATUS.CONNECTING;

        /// <summary>
        /// stores the name of the current connection state
        /// </summary>
        private P2PCONN_STATE connState;
        /// <summary>
        /// stores the name of the current connection task
        /// </summary>
        private P2PCONN_TASK connTask = P2PCONN_TASK.NONE;
        /// <summary>
        /// contructor
        /// </summary>
        public VirtualP2PConn(string userId)
        {
            // Other fields keep their initial values: status CONNECTING, task NONE, flag false and
            // checkSumm 0, with connState at the enum default.
            this.userId = userId;
        }
        /// <summary>
        /// The flag and, when present, the user id are restored; checkSumm stays 0.
        /// </summary>
        protected VirtualP2PConn(SerializationInfo info, StreamingContext context)
        {
            // Assigns the field directly instead of going through the IsVirtualConn setter, so
            // restoring does not touch CountVirtualP2PConn in ReallyP2PConnMap. The flag was
            // written as a string, and GetBoolean converts it back.
            this.isVrtConn = info.GetBoolean("IsVirtualConn");
            // Scanning the entries avoids the SerializationException that GetString throws for a
            // missing name, so data without UserID still loads with an empty user id.
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == "UserID")
                {
                    this.userId = info.GetString("UserID");
                }
            }
        }

        #region IVirtualP2PConn Members

        /// <summary>
        /// this attribute indicates a state of the connection MemberNode
        /// </summary>
        public P2PCONN_STATUS ConnStatus
        {
            get
            {
                return this.connStatus;
            }
            set
            {
                if (this.connStatus != value)
                {
                    this.connStatus = value;
                }
            }
        }
        /// <summary>
        /// this attribute indicates a state of the connection MemberNode
        /// </summary>
        public bool IsVirtualConn
        {
            get
            {
                return this.isVrtConn;
            }
            set
            {
                // The map counter moves only on a real change: setting true twice adds 1 once, and
                // true then false returns it to the earlier value. Any change needs the user id in
                // ReallyP2PConnMap; otherwise GetConn returns null and the update throws.
                if (this.isVrtConn != value)
                {
                    if (value != false)
                    {
                        ReallyP2PConnMap.GetConn(this.userId).CountVirtualP2PConn += 1;
                    }
                    else
                    {
                        ReallyP2PConnMap.GetConn(this.userId).CountVirtualP2PConn -= 1;
                    }
                }
                // Stored on every set, whether or not the value changed.
                this.isVrtConn = value;
            }
        }

        /// <summary>
        /// this attribute indicates a state of the connection MemberNode
        /// </summary>
        public P2PCONN_STATE ConnState
        {
            get
            {
                return this.connState;
            }
            set
            {
                this.connState = value;
            }
        }

        /// <summary>
        /// this attribute indicates a tasks for MemberNode
        /// </summary>
        public P2PCONN_TASK ConnTask
        {
            get
            {
                return this.connTask;
            }
            set
            {
                // checkSumm is 1 while this object has added one to the user's CountTryingP2PConn
                // and 0 otherwise, so each connection counts at most once. Trace: NONE to
                // CONNECTING adds 1 (checkSumm 1); CONNECTING again matches no branch; CONNECTING
                // to DIRECTCONNECTION subtracts 1 (checkSumm 0); DIRECTCONNECTION to CONNECTING
                // adds 1 again.
                if (value == P2PCONN_TASK.CONNECTING
                    && connTask == P2PCONN_TASK.NONE
                    && checkSumm == 0)
                {
                    ReallyP2PConnMap.GetConn(this.userId).CountTryingP2PConn += 1;
                    checkSumm = 1;
                }
                else if (value == P2PCONN_TASK.CONNECTING
                        && connTask == P2PCONN_TASK.DIRECTCONNECTION
                        && checkSumm == 0)
                {
                    ReallyP2PConnMap.GetConn(this.userId).CountTryingP2PConn += 1;
                    checkSumm = 1;
                }
                else if (value == P2PCONN_TASK.DIRECTCONNECTION
                        && connTask == P2PCONN_TASK.CONNECTING
                        && checkSumm == 1)
                {
                    ReallyP2PConnMap.GetConn(this.userId).CountTryingP2PConn -= 1;
                    checkSumm = 0;
                }
                else if (value == P2PCONN_TASK.NONE
                        && connTask == P2PCONN_TASK.CONNECTING
                        && checkSumm == 1)
                {
                    // Leaving CONNECTING for NONE also takes the one back. Moves between NONE and
                    // DIRECTCONNECTION, or to any other task, only store the value.
                    ReallyP2PConnMap.GetConn(this.userId).CountTryingP2PConn -= 1;
                    checkSumm = 0;
                }
                // Stored after the comparisons, which need the previous task.
                this.connTask = value;
            }
        }

        #endregion

        /// <summary>
        /// this method sets a new state and indication of the connection
        /// </summary>
        /// <param name="connstate">the lates state of the connection instance</param>
        public void SetConnState(P2PCONN_STATE connstate)
        {
            // RealP2PConn sets the flag, NoP2PConn and UnknownP2PConn clear it, and any other
            // state leaves it; both go through IsVirtualConn, so the map counter follows. The
            // ConnState setter, by contrast, stores a state without touching the flag.
            if (connstate == P2PCONN_STATE.RealP2PConn)
            {
                this.IsVirtualConn = true;
            }
            if (connstate == P2PCONN_STATE.NoP2PConn || connstate == P2PCONN_STATE.UnknownP2PConn)
            {
                this.IsVirtualConn = false;
            }
            this.connState = connstate;
        }

        #region ISerializable Members

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the flag, as "True" or "False", and the user id are saved; status, state, task
            // and checkSumm are not.
            info.AddValue("IsVirtualConn", IsVirtualConn.ToString());
            info.AddValue("UserID", userId);
        }
        #endregion
    }
    /// <summary>
    /// Child node of a MemberNode, told apart from its siblings by Id, which MemberNode compares
    /// with DEFAULTID values such as File, WMedia and XBox.
    /// </summary>
    [Serializable()]
    public class ShareNode : IDisposable, IBaseNode
    {
        private bool enable = false;

        private IBaseNode parent;

        private string id = string.Empty;

        private string caption = string.Empty;
        /// <summary>
        /// the font color is used by the tree node manageer
        /// when it changes the status of the node
        /// </summary>
        private System.Drawing.Color fontColor;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="text">the text of the node</param>
        /// <param name="id">the id of the node</param>
        public ShareNode(string text, string id)
        {
            this.id = id;
            this.caption = text;
        }
        /// <summary>
        /// acesssor
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// this method enables images for two states
        /// </summary>
        /// <param name="enable">a value of the two states</param>
        private void EnableIndex(bool enable)
        {

        }

        /// <summary>
        /// this method enables text caption of the node
        /// </summary>
        /// <param name="enable">a value of the two states</param>
        private void EnableText(bool enable)
        {
        }

        public void Dispose()
        {
        }

        #region ITreeNode Members

        /// <summary>
        /// accessor
        /// </summary>
        public bool EnabledNode
        {
            get
            {
                return this.enable;
            }
            set
            {
                if (this.enable != value)
                {
                    // EnableIndex runs only on a change, while EnableText runs on every set, both
                    // before the field is stored; their bodies are empty, so only the stored flag
                    // changes.
                    this.EnableIndex(value);
                }
                this.EnableText(value);
                this.enable = value;
            }
        }

        public string Text
        {
            get
            {
                return this.caption;
            }
            set
            {
                if (this.caption != value)
                {
                    this.caption = value;
                }
            }
        }

        public IBaseNode Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }
        /// <summary>
        /// accessor
        /// </summary>
        public System.Drawing.Color FontColor
        {
            get
            {
                return this.fontColor;
            }
            set
            {
                this.fontColor = value;
            }
        }

        #endregion
    }
}
