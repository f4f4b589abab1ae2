/*
 * Holds the display data for one network: its id, name, auto-connect flag, visibility and current
 * member state. The constructors chain, so the two INetworkBase overloads copy name, id and
 * AutoConnect from the network, while the string overloads leave AutoConnect false. Visible
 * defaults to true unless an overload taking visible sets it. ID and Visible cannot change after
 * construction.
 */
using RallaLix.Model;

namespace RallaLix.UI.Utils
{
    public class NetworkHelper
    {
        string id_;
        string name_;
        bool autoConnect_;
        bool visible_ = true;
        StateMember stMember_;

        #region Init
        public NetworkHelper(string name, string id, StateMember CurrentState)
        {
            id_ = id;
            name_ = name;
            stMember_ = CurrentState;
        }

        public NetworkHelper(string name, string id, bool visible, StateMember CurrentState)
            : this(name, id, CurrentState)
        {
            visible_ = visible;
        }

        public NetworkHelper(INetworkBase network, StateMember CurrentState)
            : this(network.NetworkName, network.NetID, CurrentState)
        {
            autoConnect_ = network.AutoConnect;
        }

        public NetworkHelper(INetworkBase network, bool visible, StateMember CurrentState)
            : this(network.NetworkName, network.NetID, visible, CurrentState)
        {
            autoConnect_ = network.AutoConnect;
        }
        #endregion

        #region Properties
        public string ID
        {
            get
            {
                return id_;
            }
        }

        public string Name
        {
            get { return name_; }
            set { name_ = value; }
        }

        public bool AutoConnect
        {
            get { return autoConnect_; }
            set { autoConnect_ = value; }
        }

        public StateMember CurrentState
        {
            get { return stMember_; }
            set
            {
                // Assigns only when the new state differs by StateMember's != operator; an equal
                // value leaves the stored reference in place.
                if (stMember_ != value) stMember_ = value;
            }
        }

        public bool Visible
        {
            get { return visible_; }
        }
        #endregion
    }
}
