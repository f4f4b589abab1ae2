using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Threading;
using System.Xml;
using System.Windows.Forms;

using Leaf.Controls;
using RallaLix.Model;
using RallaLix.Model.Beans.Colections;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;
using RallaLix.UI.Utils;

using ObdaRa.Utils;

namespace RallaLix.UI.Controls
{
	/// <summary>
	/// Handles all events from the main panel.
	/// </summary>
	public class MainPanel: IData, IDisposable
	{
		private NetworkCollection           netCollection;
		private MainForm                    owner;
		private LeafQueue<string, string>   p2pErrors;

	/// <summary>
	/// Initiates a new instance of MainPanel class with default parameters.
	/// </summary>
	public MainPanel()
	{
		Initialize();
	}

	/// <summary>
	/// Initiates a new instance of MainPanel class with GUI object.
	/// </summary>
	/// <param name="owner">A form object where all controls are placed.</param>
	public MainPanel(MainForm owner) : this()
	{
		this.owner = owner;
	}
	
	/// <summary>
	/// The finalizer only clears the network list. It releases no other resource.
	/// </summary>
	~MainPanel()
	{
		Dispose();
	}

	#region Main panel initialization

	private void Initialize()
	{
    netCollection = new NetworkCollection();
		p2pErrors     = new LeafQueue<string,string>(false);
	}

	#endregion

	#region Main panel event handlers

	/// <summary>
	/// The main event handler for all events from an object of LeafService class.
	/// </summary>
	/// <param name="args_">Information about the events.</param>
	public void MPUpdate(UIEventArgs args_)
	{
    // Any exception is logged and swallowed, so a missing or mistyped hash entry drops only that
    // event. Later events are still handled.
    try
    {
	    switch (args_.MsgId)
	    {
        case 28:
          {
            ChangeRemShareList((List<string>)args_.hash["NetID"], (string)args_.hash["IP"]);
            break;
          }
			  case 34:
          {
            ConnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
            break;
          }
        case 38:
          {
            ClientConnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
		        break;
           }
			  case 39:
          {
			      ClientDisconnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
			      break;
          }
			  case 41:
          {
			      ClientWasConnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
			      break;
          }
			  case 40:
          {
						ClientWasDisconnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
						break;
          }
        case 13:
          {
            NetworkEventArgs args = (NetworkEventArgs)args_;

            SetConnectSate((string)args.hash["NetID"], (bool)args.hash["Autocon"]);
						break;
          }
			  case 35:
				  {
					  InviteNetwork(args_.hash);

					  break;
				  }

			  case 0:
				  {
							if (typeof (NetworkEventArgs).IsInstanceOfType(args_)) 
							{
								if (args_.hash.ContainsKey("AutoConnect"))
								{
									bool ac = (bool)args_.hash["AutoConnect"];
								}

									AddNetworkToExpBar((string)args_.hash["NetID"], (string)args_.hash["NetName"], (string)args_.hash["NetOwner"]);
							}

							if (typeof (ContactEventArgs).IsInstanceOfType(args_)) 
							{
								AddMemberToExpBar(((IContactBase)args_.hash["User"]), ((string)args_.hash["NetID"]));

								// Notify about this other device.

								if (((IContactBase)args_.hash["User"]).UserID.ToLower()
										!= DalvaViaConfiguration.Instance.UserSettings.Name.ToLower())
								{
									// Add a system tray notification for this new device.

									NotifyCtxItemArgs.Args p2pArgs = new NotifyCtxItemArgs.Args(((IContactBase)args_.hash["User"]).UserID, ((string)args_.hash["NetID"]));
									// A newly added device is posted as offline. An online notice
									// comes later, with the connection event.
									NotifyCtxItemArgs n2 = new NotifyCtxItemArgs(string.Format(NorvaLor.Resources.USER_OFFLINE, NorvaLor.Resources.DEVICE), ((IContactBase)args_.hash["User"]).GetFriendlyName(), p2pArgs);
									Owner.AddSystemTrayNotification(p2pArgs.netId, n2);
								}
						}
              break;
          }
        case 1:
          {
							// Clear the system tray notification of this network.
							Owner.RemoveSystemTrayNotification((string)args_.hash["NetID"]);

							if (typeof (NetworkEventArgs).IsInstanceOfType(args_)) 
							{
									RemoveNetworkFromExpBar((string)args_.hash["NetID"]);
							}

							if (typeof (ContactEventArgs).IsInstanceOfType(args_)) 
							{
									RemoveMemberFromExpBar((string)args_.hash["UserID"], (string)args_.hash["NetID"]);
							}
              break;
          }
        case 3:
          {
            ChangeMemberStatus((string)args_.hash["NetID"], (string)args_.hash["UserID"], (int)args_.hash["Status"]);
						break;
					}
			  case 45:
				  {
						ChangeMemberId((string)args_.hash["NetID"], (IContactBase)args_.hash["User"], ((string)args_.hash["PrevUserID"]));
						break;
				  }
				case 5:
				  {
					  AutoConnect((string)args_.hash["NetID"]);
					  break;
				  }
        case 6:
          {
						ChangeConnectionEventArgs args = (ChangeConnectionEventArgs) args_;

						// NetID arrives as a list here. Every network in it is opened, but the
						// notification uses only the first one, and only if that network is
						// listed.
						string netID = ((List<string>)((UIEventArgs)args).hash["NetID"])[0];
						string userID = (string)((UIEventArgs)args).hash["UserID"];
						if (InnerLookUpNetwork(netID) != null)
						{
								OpenConnection((List<string>)((UIEventArgs)args).hash["NetID"], userID, ((bool)((UIEventArgs)args).hash["IncomConn"]));
								// Display a balloon, too.

								NotifyCtxItemArgs.Args p2pArgs = new NotifyCtxItemArgs.Args(ReallyP2PConnMap.GetIpByUserId(userID), userID, netID);
								string s1 = string.Format(NorvaLor.Resources.USER_ONLINE, NorvaLor.Resources.DEVICE);
								string s2 = string.Format(NorvaLor.Resources.USER_ONLINE, ((LookUpMember(userID) != null) ? LookUpMember(userID).GetFriendlyName() : StringUtils.TruncateUserID(userID)));
								NotifyCtxItemArgs n2 = new NotifyCtxItemArgs(s1, ((LookUpMember(userID) != null) ? LookUpMember(userID).GetFriendlyName() : StringUtils.TruncateUserID(userID)), p2pArgs);

								// If there are several devices, append how many of them
								// are online.

								int connCount = GetPeers(true).Count;
								int totalCount = GetPeers(false).Count;
								if (totalCount > 1)
								{
									s2 += Environment.NewLine;
									s2 += string.Format(NorvaLor.Resources.DEVICES_ONLINE_OF, connCount, totalCount);
								}

								Owner.ShowBalloon(s2);

								Owner.AddSystemTrayNotification(p2pArgs.netId, n2);
								Owner.AutoStartReadyDrop(p2pArgs.ip, p2pArgs.netId, p2pArgs.userId);
						}

            break;
          }
        case 7:
          {
            ChangeConnectionEventArgs args=(ChangeConnectionEventArgs)args_;
            RejectConnection((string)((UIEventArgs)args).hash["UserID"]);
            break;
          }
        case 8:
          {
            ChangeConnectionEventArgs args=(ChangeConnectionEventArgs)args_;
            CloseConnection((string)((UIEventArgs)args).hash["UserID"], (string)((UIEventArgs)args).hash["NetID"]);
            break;
          }

				case 29:
					{
						ChangeConnectionEventArgs args = (ChangeConnectionEventArgs) args_;
						CloseReallyConnection((string)((UIEventArgs)args).hash["UserID"]);
						break;
					}
        case 9:
          {	
						ChangeConnectionEventArgs  args=(ChangeConnectionEventArgs)args_;
						string netId  = (string)((UIEventArgs)args).hash["NetID"];
						string userId = (string)((UIEventArgs)args).hash["UserID"];
						if( InnerLookUpNetwork( netId ) != null )
						{
		            OfflineConnection(userId, netId);
							// The balloon and tray notice are shown only for incoming connections.
							// An offline event for an outgoing one just updates state.
							if( (bool) ((UIEventArgs)args).hash["IncomConn"] )
							{
		            	// Display a balloon, too. Retrieve the network ID from the hashtable
		            	// and create an arg.

		            	NotifyCtxItemArgs.Args p2pArgs = new NotifyCtxItemArgs.Args(userId, netId);
		            	string s1 = string.Format(NorvaLor.Resources.USER_OFFLINE, NorvaLor.Resources.DEVICE);
		            	// A non-empty "msg" in the event replaces the default "offline" text in
		            	// the balloon.
		            	string s2 = StringUtils.IsEmpty((string)args_.hash["msg"]) ? string.Format(NorvaLor.Resources.USER_OFFLINE, ((LookUpMember(userId) != null) ? LookUpMember(userId).GetFriendlyName() : StringUtils.TruncateUserID(userId))) : (string)args_.hash["msg"];
		            	NotifyCtxItemArgs n2 = new NotifyCtxItemArgs(s1, ((LookUpMember(userId) != null) ? LookUpMember(userId).GetFriendlyName() : StringUtils.TruncateUserID(userId)), p2pArgs);

		            	// If there are several devices, append how many of them
		            	// are online.

		            	int connCount = GetPeers(true).Count;
		            	int totalCount = GetPeers(false).Count;
		            	if (totalCount > 1)
		            	{
		            		s2 += Environment.NewLine;
		            		s2 += string.Format(NorvaLor.Resources.DEVICES_ONLINE_OF, connCount, totalCount);
		            	}

		            	Owner.ShowBalloon(s2);

		            	Owner.AddSystemTrayNotification(netId, n2);
							}
						}

						break;
          }

				case 30:
          {	
            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs) args_;
            // RETRY is optional and defaults to false when the key is absent.
            bool retry = ((UIEventArgs)args).hash.ContainsKey("RETRY")? (bool) ((UIEventArgs)args).hash["RETRY"] : false;
            // An empty NetID means the event applies to the member in every network.
            if( (string)((UIEventArgs)args).hash["NetID"] != string.Empty )
              OfflineReallyConnection((string)((UIEventArgs)args).hash["UserID"],
														(string)((UIEventArgs)args).hash["NetID"],
														retry);
            else
              OfflineReallyConnection((string)((UIEventArgs)args).hash["UserID"],
														retry);
            
            break;
          }

				case 10:
          {
            ChangeConnectionEventArgs  args=(ChangeConnectionEventArgs)args_;

            // An empty NetID applies the error to every network. Either way, the error text is
            // queued first for display.
            if( (string)((UIEventArgs)args).hash["NetID"] != string.Empty )
              ErrorConnection((string)((UIEventArgs)args).hash["UserID"],
                              (string)((UIEventArgs)args).hash["NetID"],
                              (string)((UIEventArgs)args).hash["Conn_Error"]);
              else
                ErrorConnection((string)((UIEventArgs)args).hash["UserID"],
                                (string)((UIEventArgs)args).hash["Conn_Error"]);
            
            break;
          }
				case 31:
					{
						ChangeConnectionEventArgs args = (ChangeConnectionEventArgs) args_;

            OpenReallyConnection((string)((UIEventArgs)args).hash["UserID"],
                              (string)((UIEventArgs)args).hash["NetID"],
														(string)((UIEventArgs)args).hash["IP"],
														Convert.ToInt32(((UIEventArgs)args).hash["RESULT"]),
														(bool)((UIEventArgs)args).hash["USE_MGR"]);
						break;
          }
        case 11:
          {
            P2PConnForMember((string)args_.hash["UserID"],
                              (string)args_.hash["NConn"],
                              (int)args_.hash["Encrypt"]);

				    break;
          }

				case 12:
          {
            // RETRY is optional and defaults to false when the key is absent.
            bool retry = args_.hash.ContainsKey("RETRY") ? (bool) args_.hash["RETRY"] : false;
            P2PDisConnForMember((string)args_.hash["UserID"], retry);
            break;
          }
				case 33:
          {

						ChangeConnectionEventArgs  args=(ChangeConnectionEventArgs)args_;

              ErrorConnection((string)((UIEventArgs)args).hash["UserID"]);
            break;
          }
					case 2:
          {
            ClearNetworks();
		        break;
		      }
		    case 46:
		      {
            ReceiveCHMessage((string)args_.hash["userId"], (string)args_.hash["Message"]);
					  break;
				  }
				case 24:
          {
            WebConnectionLost( );
						break;
          }
				case 25:
          {
            WebConnectionRestore( );
						break;
		      }
				}
      }
      catch( Exception e )
      {
		    Configuration.ToConsole("MainPanel.MPUpdate, Exception: {0}", e.Message);
				Configuration.ToConsole("MainPanel.MPUpdate, Stack trace: {0}", e.StackTrace);
		  }
	  }

		/// <summary>
		/// Opens a p2p connection for a network
		/// </summary>
		/// <param name="net">An object of INetwork</param>
		private void Openp2pConnection(INetworkBase net, MemberNode cont)
		{
			// When the P2P service is not running, the user is told so and no task or flag is
			// changed.
			if (LeafClientApp.P2PManager.P2PState != P2PState.P2P_RUN)
			{
				// Tell the user p2p needs starting up.

				SafetyWindowShower<MessageForm> mb = new SafetyWindowShower<MessageForm>();
				mb.Show(null, TypeIcon.Error, NorvaLor.Resources.DEFAULT_CAPTION, NorvaLor.Resources.P2P_NOT_STARTED);
				return;
			}

			// Only authorized members may be connected.

			if ((cont != null) && (cont.Status == 1) && (cont.InviteStatus == 0) && (cont.UserID != ObdaRa.Utils.DEFAULTID.DefMember))
				cont.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_OPEN;
      else
      {
        foreach (MemberNode contact in net.Contacts)
        {
          // The bulk path skips contacts that are already open, so repeated calls do not queue a
          // second open.
          if ((contact.Status == 1) && (contact.InviteStatus != 1) && (contact.UserID != ObdaRa.Utils.DEFAULTID.DefMember) && (contact.VirtualConn.ConnState != P2PCONN_STATE.P2PCONN_STATE_OPEN))
				    contact.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_OPEN;
        }
      }

			// The network is marked connected even if no contact qualified for an open task.
			LeafClientApp.Locker.P2PLocker.IsLocked = true;
			net.P2PConnected = true;
		}

		/// <summary>
		/// Cloeses the p2p connection of a network
		/// </summary>
		/// <param name="net">An object of INetwork</param>
		private void Closep2pConnection (INetworkBase net, MemberNode cont)
		{
			if (LeafClientApp.P2PManager.P2PState != P2PState.P2P_RUN)
				return;
			// Only authorized members may be disconnected.
			if ((cont != null) && (cont.Status == 1) && (cont.InviteStatus == 0) && (cont.UserID != ObdaRa.Utils.DEFAULTID.DefMember))
			{
				cont.DisableNode(P2PCONN_STATUS.P2PCONN_STATUS_DISCONNECTED);
				cont.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_CLOSE;
				return;
			}
			else
				foreach (MemberNode contact in net.Contacts)
					if((contact.Status == 1) && (contact.InviteStatus != 1) && (contact.UserID != ObdaRa.Utils.DEFAULTID.DefMember))
					{
						contact.DisableNode(P2PCONN_STATUS.P2PCONN_STATUS_DISCONNECTED);
						contact.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_CLOSE;
					}

			net.P2PConnected = false;
		}

		/// <summary>
		/// Adds a network to the main panel
		/// </summary>
		/// <param name="netId">The network ID</param>
		/// <param name="netName">The network name</param>
		/// <param name="netOwner">The network owner</param>
		/// <returns>true if the network has been added successfully, otherwise is false</returns>
		private bool AddNetworkToExpBar (string netId, string netName, string netOwner)
		{
			// Returns false for a network that is already listed. InviteNetwork relies on this to
			// skip adding members and queuing the accept notification twice.
			if ((NetworkViewer)Networks.GetObjectById(netId) != null)
				return false;

			NetworkViewer networkViewerTmp = new NetworkViewer(this);

			networkViewerTmp.NetID          = netId;
			networkViewerTmp.NetworkOwner   = netOwner;
			networkViewerTmp.NetworkName    = netName;

			// Each network always holds at least one entry. The placeholder DefMember node stands
			// for an empty list until AddMemberToExpBar swaps in the first real member.
			MemberNode memberTmp            = new MemberNode(ObdaRa.Utils.DEFAULTID.DefMember, "No members");

			networkViewerTmp.Contacts.Add(memberTmp);

			// Add item to network collection
			netCollection.Add(networkViewerTmp);

			// Saved per-network settings are applied only after the viewer is in the collection
			// and has its ID. LoadNetConfig matches on NetID.
			LoadNetConfig(networkViewerTmp);

			return true;
		}

		/// <summary>
		/// Adds a member or a notification about member to a network
		/// </summary>
		/// <param name="contact">The member to add</param>
		/// <param name="netID">The network ID</param>
		private void AddMemberToExpBar (IContactBase contact, string netID)
		{
			MemberNode memberTmp;
			string networkOwner, defaultMember;

			foreach (NetworkViewer net in netCollection)
			{
				if (net.NetID == netID)
				{
					memberTmp = null;
					networkOwner = net.NetworkOwner;

          // The local user is never added as a member of their own network.
          if (contact.UserID != DalvaViaConfiguration.Instance.UserSettings.Name)
					{
							// Only the network owner sees members who have not joined yet (Status
							// 0). Other users skip them entirely.
							if (networkOwner != DalvaViaConfiguration.Instance.UserSettings.Name && contact.Status == 0)
                break;

							// Contacts[0] is checked because the placeholder is always the first
							// and only entry while a network has no real members.
							defaultMember = net.Contacts[0].UserID;

						// The node text follows the member state. Not joined gets a "(not joined)"
						// suffix. Joined gets the share sub-nodes. An invited member is shown by
						// email when one is set, otherwise by name.
						if (contact.Status == 0 && contact.InviteStatus == 0)
						{
							memberTmp = new MemberNode(contact, string.Format("{0} {1} (not joined)", contact.FirstName, contact.LastName));
							ReallyP2PConnMap.AddUser(contact.UserID, contact.FirstName, contact.LastName);
						}
						else if (contact.Status == 1 && contact.InviteStatus == 0)
						{
							memberTmp = new MemberNode(contact, string.Format("{0} {1}", contact.FirstName, contact.LastName));
							AddShareToExpBar(ref memberTmp);
                                                        ReallyP2PConnMap.AddUser(contact.UserID, contact.FirstName, contact.LastName);
						}
						else if (contact.InviteStatus == 1)
						{
							if (contact.Email != string.Empty)
								memberTmp = new MemberNode(contact, contact.Email);
							else
								memberTmp = new MemberNode(contact, string.Format("{0} {1}", contact.FirstName, contact.LastName));
						}

            if (defaultMember != ObdaRa.Utils.DEFAULTID.DefMember)
						{
									if (net.Contacts.GetObjectById(memberTmp.UserID) == null)
										net.Contacts.Add(memberTmp);
						}
            else if (defaultMember == ObdaRa.Utils.DEFAULTID.DefMember)
						{
									// The first real member replaces the placeholder rather than
									// being added next to it.
									net.Contacts.RemoveAt(0);
									net.Contacts.Add(memberTmp);
                      
						}
            
					}
				}
			}
		}

		/// <summary>
		/// Creates a message to the member that has been added.
		/// </summary>
		/// <param name="hash">A table of members to network properties</param>
		/// <returns>string message if it was created, otherwise is String.Empty</returns>
		private string GetAddMemberMessage(Hashtable hash)
		{
			if (hash["MESSAGE_TYPE"] != null)
			{
				INetworkBase net = LookUpNetwork((string)hash["NetID"]);
				IContactBase cont = (IContactBase)hash["User"];

				// Only MESSAGE_TYPE 1 produces text. NetID must name a listed network, or
				// FullNetworkName throws.
				if ( ((int) hash["MESSAGE_TYPE"]) == 1)
					return string.Format(NorvaLor.Resources.ADD_MEMBER_MESSAGE,  net.FullNetworkName, cont.GetFriendlyName());
			}

			return string.Empty;
		}

		/// <summary>
		/// Removes a network from the main panel
		/// </summary>
		/// <param name="netID">The network ID</param>
		private void RemoveNetworkFromExpBar (string netID)
		{
			NetworkViewer networkTmp = null;
			
			foreach (NetworkViewer net in netCollection)
			{
				// Every contact of every network goes through RemoveMemberFromMap with the removed
				// network's ID. A user who still appears in another network keeps their map entry.
				foreach (MemberNode cont in net.Contacts)
					RemoveMemberFromMap(cont.UserID, netID);
		
				if (net.NetID == netID)
				{
					networkTmp = net;
					net.Dispose(true);
				}
			}

			// The network is removed after the loop, because removing it during foreach would
			// invalidate the enumerator.
			if (networkTmp != null)
				netCollection.Remove(networkTmp);
		}

		/// <summary>
		/// Creates a message of network removing
		/// </summary>
		/// <param name="hash">A table of network properties</param>
		/// <returns>the message as string if MESSAGE_TYPE <> null and NetID <> null, otherwise is string.Empty</returns>
		private string GetDeleteNetworkMessage(Hashtable hash)
		{
			if (hash["MESSAGE_TYPE"] != null && hash["NetID"] != null)
			{
				INetworkBase net = LookUpNetwork((string)hash["NetID"]);
				// Type 1 reports the network as deleted and type 2 reports the local user as
				// removed. An unknown network gives an empty string.
				if ( (((int) hash["MESSAGE_TYPE"]) == 1) && net != null)
					return string.Format (NorvaLor.Resources.DELETE_NETWORK_MESSAGE, net.FullNetworkName);
				else
					if ( (((int) hash["MESSAGE_TYPE"]) == 2) && net != null)
						return string.Format(NorvaLor.Resources.DELETE_MEMBER_MESSAGE_FOR_LOGGEDUSER, net.FullNetworkName);
			}

			return string.Empty;
		}

		/// <summary>
		/// Removes a member from a network
		/// </summary>
		/// <param name="userID">The member ID</param>
		/// <param name="netID">The network ID</param>
		private void RemoveMemberFromExpBar (string userID, string netID)
		{
			RemoveMemberFromMap(userID, netID);

			foreach (NetworkViewer net in netCollection)
				if (net.NetID == netID)
				{
					MemberNode memberTmp = null;

					foreach (MemberNode cont in net.Contacts)
						if (cont.UserID.ToString() == userID)
							memberTmp = cont;

					if (memberTmp != null)
					{
							// The member is marked disconnected before the node is removed from
							// the network.
							net.ChangeConnectionStatus(memberTmp.UserID, P2PCONN_STATUS.P2PCONN_STATUS_DISCONNECTED, string.Empty, true);
							net.Contacts.Remove(memberTmp);
					}

					// Removing the last member puts the placeholder back, so the list is never
					// empty.
					if (net.Contacts.Count == 0)
					{
						memberTmp = new MemberNode(ObdaRa.Utils.DEFAULTID.DefMember, "No members");
						net.Contacts.Add(memberTmp);
					}
				}
		}

		/// <summary>
		/// Creates a message about removing a member from a network
		/// </summary>
		/// <param name="hash">A table of members and networks properties</param>
		/// <returns>the message as string if MESSAGE_TYPE <> null, otherwire is string.Empty</returns>
		private string GetDeleteMemberMessage(Hashtable hash)
		{
			if (hash["MESSAGE_TYPE"] != null)
			{
				INetworkBase net = LookUpNetwork ((string)hash["NetID"]);
				IContactBase cont = LookUpMember((string)hash["UserID"]);

				// An empty string is returned when either the network or the member is no longer
				// listed.
				if (net == null || cont == null)
          return string.Empty;

				if ( ((int) hash["MESSAGE_TYPE"]) == 1)
					return ((string)hash["MESSAGE"]);
				else
					if (((int) hash["MESSAGE_TYPE"]) == 2)
						return string.Format(NorvaLor.Resources.DELETE_MEMBER_MESSAGE, net.FullNetworkName, cont.GetFriendlyName());
			}

			return string.Empty;
		}

		/// <summary>
		/// Removes a member connection from its map
		/// </summary>
		/// <param name="userId">A member ID</param>
		/// <param name="netId">A network ID</param>
		private void RemoveMemberFromMap(string userId, string netId)
		{
			// nmbr starts at 1 for the network being left and adds one for each other network that
			// also lists the user. For example, a user in networks A and B being removed from A
			// gives 2, so the map entry is kept. Only a count of 1 drops the user from the
			// connection map.
			int  nmbr = 1;

			foreach (INetworkBase net in Networks)
			{
				if (netId != net.NetID)
					foreach (IContactBase cont in net.Contacts)
						if (cont.UserID == userId)
							++nmbr;
			}

			if (nmbr == 1)
				ReallyP2PConnMap.RemoveUser(userId);
		}

		/// <summary>
		/// Adds a node with data of network resources to a tree view node
		/// </summary>
		/// <param name="node">MemberNode - where an internal node will be added</param>
		private void AddShareToExpBar (ref MemberNode node )
		{
			node.Nodes.AddRange(FillShares());
		}

		/// <summary>
		/// Changes  a member's status in a network
		/// </summary>
		/// <param name="netId">Identificator of a network</param>
		/// <param name="userId">Identificator of a member</param>
		/// <param name="status">A new status of a member</param>
		private void ChangeMemberStatus(string netId, string userId, int status)
		{
			foreach (INetworkBase net in Networks)
				if (net.NetID == netId)
					net.ChangeStatus(userId, status, FillShares());
		}

		// Fills nodes with resoures of a network
		private NodeCollection FillShares()
		{
      // A fresh set of nodes is built on every call, so members never share share nodes.
      NodeCollection coll = new NodeCollection();

      coll.AddRange(new ShareNode[] {
         new ShareNode("View shared files", ObdaRa.Utils.DEFAULTID.File),
         new ShareNode(GAMETEXTSTATE.X_on, ObdaRa.Utils.DEFAULTID.XBox),
         new ShareNode(VPNTEXTSTATE.X_on, ObdaRa.Utils.DEFAULTID.WMedia) });

      return coll;
		}

		/// <summary>
		/// Creates a message about a new member
		/// </summary>
		/// <param name="hash">A table of members and network properties</param>
		/// <returns>A message as a string if MESSAGE_TYPE <> null, otherwise string.Empty</returns>
		private string GetNewStatusMessage(Hashtable hash)
		{
			if (hash["MESSAGE_TYPE"] != null)
			{
				INetworkBase net = LookUpNetwork((string)hash["NetID"]);
				IContactBase cont = LookUpMember((string)hash["UserID"]);

				// NetID and UserID must both resolve, because the lookups are used without null
				// checks.
				if ( ((int) hash["MESSAGE_TYPE"]) == 1)
					return string.Format(NorvaLor.Resources.ADD_MEMBER_MESSAGE_FOR_OWNER, net.FullNetworkName, cont.GetFriendlyName());
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Changes the id of a member
		/// </summary>
		/// <param name="netID">The network ID</param>
		/// <param name="cont">The member with the new ID</param>
		/// <param name="prevmember">The previous member ID</param>
		// We need to change the member identifier after the previous invite not to use redundant information about a member
		private void ChangeMemberId(string netID, IContactBase cont, string prevmember)
		{
		  foreach (INetworkBase net in Networks)
		    if (net.NetID == netID)
		    {
          // If the previous ID is not in the network, the event is ignored. On a match, the map
          // gets an entry under the new ID.
          IContactBase contact = net.Contacts.GetObjectById(prevmember);
          if( contact != null )
          {
            ((MemberNode)contact).ChangeUserId(cont);
            ReallyP2PConnMap.AddUser(cont.UserID, cont.FirstName, cont.LastName); 
          }
		    }
		}

		/// <summary>
		/// Returns the notification about a member whose user ID has changed; it is always empty
		/// </summary>
		/// <param name="hash">A table of members and network properties</param>
		private string ChangeMemberIdMessage(Hashtable hash)
		{
		  return string.Empty;
		}

		/// <summary>
		/// Clears all networks from the main panel
		/// </summary>
		private void ClearNetworks()
		{
			// Save the current network configuration before clearing.

			if (LeafClientApp.IsInitNetList)
				SaveNetConfig(this.Networks);

			// Free all resources

			LeafClientApp.IsInitNetList = false;
			// Entries are removed from index 0 one at a time rather than with foreach, because the
			// collection shrinks inside the loop.
			while (netCollection.Count > 0)
			{
				(netCollection[0] as NetworkViewer).Dispose(false);
				netCollection.RemoveAt(0);
			}

			// The connection map is cleared after every network is gone, so no entry outlives its
			// member.
			ReallyP2PConnMap.Clear();
		}

		/// <summary>
		/// Changes remote share list on particular networks
		/// </summary>
		/// <param name="netIds">List<string> of network identifivators</param>
		/// <param name="userId">The user identifier</param>
		private void ChangeRemShareList(List<string> netIds, string userId)
		{
		  foreach (INetworkBase net in Networks)
		  {
        if (netIds.Contains(net.NetID))
          ((NetworkViewer)net).ChangeShareState(userId);
		  }
		}

		private void InviteNetwork(Hashtable hash)
		{
			// Any exception is ignored. A network and members added before the failure stay in the
			// panel.
			try
			{
				if (AddNetworkToExpBar((string)hash["NetID"], (string)hash["NetName"], (string)hash["NetOwner"]))
				{
					foreach (IContactBase contact in (ContactCollection)hash["Contacts"])
						AddMemberToExpBar(contact, (string)hash["NetID"]);

					// Queue a local accept notification for this network.
					LocalAcceptNetworkNotification n = new LocalAcceptNetworkNotification();
					// NetID must parse as an integer. Otherwise Convert.ToInt32 throws after the
					// network and its members were already added, and no notification is queued.
					n.network = Convert.ToInt32((string)hash["NetID"]);
					n.username = DalvaViaConfiguration.Instance.UserSettings.Name;

					Owner.MainThreadManager.AddMessage(n);
				}
			}
			catch
			{
			}
		}

		private void ConnectedXbox(string userId, string netId) 
		{ 
			foreach (NetworkViewer net in netCollection) 
				if (net.NetID == netId) 
					net.ConnectedXbox(userId);
		} 

		private void ClientConnectedXbox(string userId, string netId) 
		{ 
			foreach (NetworkViewer net in netCollection) 
				if (net.NetID == netId) 
					net.ClientConnectedXbox(userId);
		} 

		private void ClientDisconnectedXbox(string userId, string netId) 
		{ 
			foreach (NetworkViewer net in netCollection) 
				if (net.NetID == netId) 
					net.ClientDisconnectedXbox(userId);
		} 

		private void ClientWasDisconnectedXbox(string userId, string netId) 
		{ 
			foreach (NetworkViewer net in netCollection) 
				if (net.NetID == netId) 
					net.ClientWasDisconnectedXbox(userId);
		} 

		private void ClientWasConnectedXbox(string userId, string netId) 
		{ 
			foreach (NetworkViewer net in netCollection) 
				if (net.NetID == netId) 
					net.ClientWasConnectedXbox(userId);
		} 

		// Change a p2p conection state to open for a real network
		private void OpenReallyConnection(string userId, string netId, string ip, int result, bool useMgr)
		{
			// The connection map must already hold this user. GetConn's result is used without a
			// null check.
			ReallyP2PConnMap.GetConn(userId).IP = ip;

               // Without the share manager, the contact is marked open straight away and its
               // pending OPEN task is dropped.
               if (!useMgr)
                       IgnoreShareManager(userId, netId);
                       ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_OPEN);

				// A RESULT of 1 marks the link as proxied and 0 as direct. Any other value leaves
				// IsProxy as it was.
				if (result == 1)
					ReallyP2PConnMap.GetConn(userId).IsProxy = true;

				if (result == 0)
					ReallyP2PConnMap.GetConn(userId).IsProxy = false;
	               
		}

		// Drops a pending 'Open' task and changes the connection state to open
		private void IgnoreShareManager(string userId, string netId)
		{
			INetworkBase net = (INetworkBase)Networks.GetObjectById(netId);
			if (net != null)
			{
				IContactBase cont = (IContactBase)net.Contacts.GetObjectById(userId);

				if (cont.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_OPEN)
					cont.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;

				cont.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_OPEN);
			}
			
		}

		// Change a p2p conection state to offline after press acceptcancel button and change a pending action
		private void RejectConnection(string userId)
		{
			ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_CLOSED);
		}


		// Change a p2p conection state to offline for a real network
		private void OfflineReallyConnection(string userId, string netId, bool retry)
		{
			foreach (INetworkBase net in Networks)
			{
				if(net.NetID == netId)
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_CONN, string.Empty);

				foreach (MemberNode mNode in net.Contacts)
				{
					if (mNode.UserID == userId && net.NetID == netId)
					{
						mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
						mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);
   
                         Configuration.ToConsole("OfflineReallyConnection for member {0}, network {1}", mNode.UserID, netId);
					}
				}
			}
			// The map state is set to closed for the user across all networks, after the
			// per-network update.
			ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_CLOSED);
      // A retry reopens the member in every network that lists them, through P2PConnect(userId).
      if (retry)
        P2PConnect(userId);
		}

		// Change a p2p conection state to offline for a real network
		private void OfflineReallyConnection(string userId, bool retry)
		{
			foreach (INetworkBase net in Networks)
			{
				net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_CONN, string.Empty);

				foreach (MemberNode mNode in net.Contacts)
				{
					if (mNode.UserID == userId)
					{
						mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
						mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);

                         Configuration.ToConsole("OfflineReallyConnection for member {0}", mNode.UserID);
					}
				}
			}
			ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_CLOSED);
          if (retry)
              P2PConnect(userId);
		}

		// Change a p2p conection state to error for a real network
		private void ErrorConnection(string userId, string netId, string error)
		{
			// Save the real error code here.
			AddP2PConnectErrorString(userId, error);
			foreach (INetworkBase net in Networks)
			{
				if(net.NetID == netId)
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_ERRCONN, string.Empty);

				foreach (MemberNode mNode in net.Contacts)
				{
					if (mNode.UserID == userId && net.NetID == netId)
					{
						mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
						mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);

                         Configuration.ToConsole("OfflineReallyConnection for member {0}, network {1}", mNode.UserID, netId);
					}
				}
			}
			ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_CLOSED);
		}

		// Change a p2p conection state to error for a real network
		private void ErrorConnection(string userId, string error)
		{
			// Save the real error code here.
			AddP2PConnectErrorString(userId, error);
			foreach (INetworkBase net in Networks)
			{
				net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_ERRCONN, string.Empty);
				foreach (MemberNode mNode in net.Contacts)
				{
					if (mNode.UserID == userId)
					{
						mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
						mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);

                         Configuration.ToConsole("ErrorConnection for member {0}", mNode.UserID);
					}
				}
			}
			ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_CLOSED);
		}

		// Change a p2p conection state to close for a real network
		private void CloseReallyConnection(string userId)
		{
			foreach (INetworkBase net in Networks)
			{
				// In a network that is P2P-connected, the member falls back to the available
				// (CONN) status. Elsewhere it shows as disconnected.
				if (!net.P2PConnected)
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_DISCONNECTED, string.Empty);
				else
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_CONN, string.Empty);

				foreach (MemberNode mNode in net.Contacts)
				{
					if (mNode.UserID == userId)
					{
						mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
						mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED); 
						Configuration.ToConsole("Updating UI (CloseReallyConnection (member {0}))", mNode.UserID);
					}
				}
			}
			ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_CLOSED);
		}

		// Change a p2p conection state to open after press acceptanddownload button and change a pending action
		private void OpenConnection(List<string> netIds, string userId, bool IsIncomConn)
		{
		  foreach (string netId in netIds)
		  {
        INetworkBase inetwork = Networks.GetObjectById(netId);

			  // An unknown network ID ends the whole method, so networks later in the list are not
			  // opened. The outgoing-connection step below is skipped as well.
			  if (inetwork == null)
				  return;

        inetwork.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_OPEN, ReallyP2PConnMap.GetConn(userId).IP);

			  IContactBase cont = inetwork.Contacts.GetObjectById(userId);
			  if (cont.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_OPEN)
				  cont.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;

			  cont.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_OPEN);
		  }

			// For an outgoing connection, every other network listing this member is also opened
			// if it shows the member as available or in error.
			if (!IsIncomConn)
        foreach (INetworkBase net in Networks)
        {
          if (!netIds.Contains(net.NetID))
            CheckConnectionStatus(net, userId);
        }
		}

		public void CheckConnectionStatus(INetworkBase net, string  userId)
		{
      MemberNode cont = (MemberNode)net.Contacts.GetObjectById(userId);
      if (cont != null && cont.UserID == userId)
      {
         // Only the CONN (available) and ERRCONN statuses lead to an open. Members that are
         // already open or disconnected are left alone.
         if( (cont.VirtualConn.ConnStatus == P2PCONN_STATUS.P2PCONN_STATUS_CONN) ||
             (cont.VirtualConn.ConnStatus == P2PCONN_STATUS.P2PCONN_STATUS_ERRCONN) )
              {
					    Openp2pConnection(net, cont);
              }
      }
    }

		// Change a p2p conection state to offline after a member is offline and change a pending action
		private void OfflineConnection(string userId, string netId)
		{
			foreach (INetworkBase net in Networks)
			{
				if(net.NetID == netId)
				{
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_CONN, string.Empty);

					foreach (MemberNode mNode in net.Contacts)
						if (mNode.UserID == userId)
						{
							mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
							mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);
						}
				}
			}
		}

		// Change a state to error after a connection receives an error code from a real network and change a pending action
		private void ErrorConnection(string userId)
		{
			foreach (INetworkBase net in Networks)
				if (net.P2PConnected)
				{
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_CONN, string.Empty);
					foreach (MemberNode mNode in net.Contacts)
						if (mNode.UserID == userId)
						{
							mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
							mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);
						}
				}
		}

		// Close connection when is in Online state
		private void CloseConnection(string userId, string netId)
		{
			foreach (INetworkBase net in Networks)
				if (net.NetID == netId)
				{
					net.ChangeConnectionStatus(userId, P2PCONN_STATUS.P2PCONN_STATUS_DISCONNECTED, string.Empty);

					foreach (MemberNode mNode in net.Contacts)
						if (mNode.UserID == userId)
						{
							// The connection state is set to closed first. Only the pending task
							// depends on the branches below.
							mNode.VirtualConn.SetConnState(P2PCONN_STATE.P2PCONN_STATE_CLOSED);

							// Of the pending tasks, OPEN is kept. CLOSE is kept only when the user
							// has no virtual connections left. CLOSE with remaining virtual
							// connections is cleared to NONE.
							if (mNode.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_OPEN)
								mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_OPEN;
							else
								if ( (mNode.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_CLOSE) &&
									(ReallyP2PConnMap.GetConn(userId).CountVirtualP2PConn == 0) )
									mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_CLOSE;
							else
								if ( (mNode.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_CLOSE) &&
									(ReallyP2PConnMap.GetConn(userId).CountVirtualP2PConn > 0) )
									mNode.VirtualConn.ConnTask = P2PCONN_TASK.P2PCONN_TASK_NONE;
						}
				}
		}

		// Create a connection with a remote peer
		private void P2PConnForMember(string userId, string nconn, int encrypt)
		{
					// The first joined member (InviteStatus 0, Status not 0) found in a
					// P2P-connected network accepts the named connection, and the search stops
					// there.
					foreach (INetworkBase net in Networks)
						if (net.P2PConnected)
						{

						foreach (MemberNode cont in net.Contacts)
							if (cont.UserID == userId && cont.InviteStatus == 0 && cont.Status != 0)
							{
                Configuration.ToConsole("Connection from remote RallaLix {0}.", userId);
								ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_PENDING);
                Owner.MainThreadManager.OpenNamedConn(userId, net.NetID, nconn, encrypt,  string.Format("{0} {1}", cont.FirstName, cont.LastName));
						    return;
							}
						}

				// This runs only when no network accepted the peer. The state is still set to
				// pending, and then the connection is rejected.
				ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_PENDING);
				// No connection has been established so tell the net to shutdown.
				Owner.MainThreadManager.RejectNamedConn( userId, null, nconn, encrypt, null );
		}

		// Destroys a connection with a remote peer
		private void P2PDisConnForMember(string userId, bool retry)
		{

			// Only networks marked P2PConnected are searched. If none lists the member, nothing is
			// closed and the state is unchanged.
			foreach (INetworkBase net in Networks)
				if (net.P2PConnected)
				  foreach (MemberNode cont in net.Contacts)
					  if (cont.UserID == userId && cont.Status != 0 && cont.InviteStatus == 0)
					  {
						  Configuration.ToConsole("Disconnection from remote RallaLix {0}.", userId);
              ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.P2PCONN_STATE_PENDING);
              Owner.MainThreadManager.CloseNamedConn(userId, net.NetID, null, retry, string.Format("{0} {1}", cont.FirstName, cont.LastName));// call connection manager
						  return;
					  }
		}

		#region XBox specific functions


    private void ReceiveCHMessage(string userId, string message)
		{
			// Find the connected network simply.

			foreach (INetworkBase net in Networks)
				if (net.P2PConnected)
					foreach (MemberNode cont in net.Contacts)
						if (cont.UserID == userId && cont.InviteStatus == 0 && cont.Status != 0)
						{
							// A chat message from a member with a virtual connection is only
							// logged. Nothing else is done with it.
							if (cont.VirtualConn.IsVirtualConn)
							{
                Configuration.ToConsole("Received chat-message from {0}.", userId);
								return;
							}
						}
		}
		#endregion

		/// <summary>
		/// Turns on an autoconnect for particular Network
		/// </summary>
		/// <param name="netId">A network ID</param>
		private void AutoConnect(string netId)
		{
			INetworkBase net = this.Networks.GetObjectById(netId);

			// The network must be listed. A null lookup throws here, and MPUpdate logs and drops
			// the event.
			net.IsRanAutoConn = true;
			Openp2pConnection(net, null);
		}

    /// <summary>
    /// Adds an error message to the hash
    /// </summary>
    /// <param name="userId">A member ID</param>
    /// <param name="error">A string of error message</param>
    private void AddP2PConnectErrorString(string userId, string error)
    {
			// The key is the user-friendly name of the member.
      p2pErrors.Enqueue(((LookUpMember(userId) != null) ? LookUpMember(userId).GetFriendlyName() : StringUtils.TruncateUserID(userId)), error);
    }


		/// <summary>
		/// An unknown network ID is ignored.
		/// </summary>
		private void SetConnectSate(string netId, bool autoconn)
		{
			INetworkBase net = this.Networks.GetObjectById(netId);
			if (net != null)
			  net.AutoConnect = autoconn;
		}

		private void WebConnectionLost( )
    {
      UIResetP2PConnError( );
    }

    private void WebConnectionRestore( )
    {
      UIResetP2PConnError( );
      // Only networks still flagged P2PConnected are reopened after the web connection returns.
      foreach( NetworkViewer net in Networks )
        if( net.P2PConnected )
          Openp2pConnection( net, null );
    }

    private void UIResetP2PConnError()
    {
      p2pErrors.Clear();
    }

		#endregion

		#region Save and restore network config

		private void LoadNetConfig(INetworkBase net)
		{
			string fileName = string.Format("{0}\\{1}", DalvaViaConfiguration.Instance.UserSettings.LocalUserSettings, "NetConfig.xml");

			if (!StringUtils.IsEmpty(DalvaViaConfiguration.Instance.UserSettings.LocalUserSettings) &&
				Directory.Exists(DalvaViaConfiguration.Instance.UserSettings.LocalUserSettings))
			{
				 XmlDocument xdoc = new XmlDocument();
				 // With no resolver, loading never fetches external DTDs or entities.
				 xdoc.XmlResolver = null;
				try
				{
					using (FileStream fs = File.Open(fileName, FileMode.Open))
					{
						// An empty file is skipped, because XmlDocument.Load throws on input with
						// no root element.
						if (fs.Length == 0)
							return;
						
						xdoc.Load(fs);

						XmlNodeList list = xdoc.GetElementsByTagName("Network");
						foreach(XmlNode node in list)
						{
							// Every Network element whose NetId matches is applied, in file order.
							// An element without a NetId attribute throws NullReferenceException,
							// which stops loading at that point and is logged.
							if (node.Attributes["NetId"].InnerText.Equals(net.NetID))
								net.FromXml(node.OuterXml);
						}
					}
				}
				catch(Exception e)
				 {
					Configuration.ToConsole("The function LoadNetConfig throw exception: {0}", e.Message);
				 }
			}
		} 

		// Save all network information to a file
		private void SaveNetConfig(ReadOnlyNetworkCollection nets)
		{
			string fileName = string.Format("{0}\\{1}", DalvaViaConfiguration.Instance.UserSettings.LocalUserSettings, "NetConfig.xml");

			if (!StringUtils.IsEmpty(DalvaViaConfiguration.Instance.UserSettings.LocalUserSettings) && Directory.Exists(DalvaViaConfiguration.Instance.UserSettings.LocalUserSettings))
			{
				XmlDocument xdoc = new XmlDocument();
				XmlTextWriter xtext = null;
				try
				{
				  XmlDeclaration decl = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
				  xdoc.AppendChild(decl);

				  XmlElement xmlConfig = xdoc.CreateElement("Config");

				  // The file is rewritten from scratch with every network listed. Networks that
				  // are no longer listed drop out of it.
				  foreach (INetworkBase net in nets)
				  {
				    XmlDocumentFragment netEl = xdoc.CreateDocumentFragment();
				    netEl.InnerXml = net.ToXml();
					xmlConfig.AppendChild(netEl);
					}
				 
				 xdoc.AppendChild(xmlConfig);

				 // A null encoding makes XmlTextWriter write UTF-8, which matches the declaration
				 // above. The file is created only after the whole document has been built, so an
				 // error while building leaves the old file untouched.
				 xtext = new XmlTextWriter(fileName, null);
					xtext.Formatting = Formatting.Indented;

				  // WriteContentTo writes the declaration node too, so the file starts with it.
				  xdoc.WriteContentTo(xtext);
				}
				catch (Exception e)
				  {
					Configuration.ToConsole("The function SaveNetConfig throws exception: {0}", e.Message);
				  }
				finally
				  {
					  // Closing flushes the writer and releases the file even when writing fails
					  // part-way.
					  if (xtext != null)
						  xtext.Close();
				  }
			}
		}

		#endregion

		#region IData implementation

		/// <summary>
		/// Gets all networks that are represented in the panel with all child items
		/// </summary>
		/// <returns>Collection of Network objects</returns>
		public ReadOnlyNetworkCollection Networks
		{
			get{ return GetNetworks(); }
		}

		// See Networks{get;}
		private NetworkCollection GetNetworks()
		{
			// The lock is held only while the field is handed out. The finally block releases it
			// before the caller enumerates the collection, so it guards reading the reference and
			// nothing after that.
			try
			{
				Monitor.Enter (netCollection.SyncRoot);
				return netCollection;
			}
			catch
			{
			  return new NetworkCollection();
			}
			finally
			{
				// PulseAll must run while the lock is still owned, so it comes before Exit.
				// Swapping the two lines would throw SynchronizationLockException.
				Monitor.PulseAll(netCollection.SyncRoot);
				Monitor.Exit(netCollection.SyncRoot);
			}
		}

		/// <summary>
		/// Returns a member with proper ID for a specified network
		/// </summary>
		/// <param name="userID">Member ID</param>
		/// <param name="netID">Network ID</param>
		/// <returns>Member object</returns>
		public IContactBase LookUpMemberForNetwork(string userID, string netID)
		{
			return InnerLookUpMemberForNetwork(userID, netID);
		}

		// See LookUpMemberForNetwork.
		private IContactBase InnerLookUpMemberForNetwork(string userID, string netID)
		{
			foreach (INetworkBase net in Networks)
				if (net.NetID == netID)
					foreach (IContactBase cont in net.Contacts)
						if (cont.UserID == userID)
							return new MemberNode(cont.UserID, cont.Alias, cont.FirstName, cont.LastName, cont.Email, cont.Status);

			return null;
		}

		/// <summary>
		/// Returns a member with theproper ID in one of the networks that are represented in the main panel
		/// </summary>
		/// <param name="userID">A member's ID</param>
		/// <returns>The member object that was found or if nothing is found then returns null</returns>
		public IContactBase LookUpMember(string userID)
		{
			string buff = string.Empty;
			return InnerLookUpMember(userID, -1, out buff);
		}

		/// <summary>
		/// Returns a member with the proper ID in one of the networks that are represented in the main panel
		/// </summary>
		/// <param name="userID">A member's ID</param>
		/// <param name="status">A member's status</param>
		/// <param name="NetID">A reference to a network identifier</param>
		/// <returns>The member object that was found or if nothing is found then returns null</returns>
		public IContactBase LookUpMember(string userID, int status, out string NetID)
		{
			return InnerLookUpMember(userID, status, out NetID);
		}

		// See LookUpMember.
		private IContactBase InnerLookUpMember(string userID, int status, out string NetID)
		{
			// NetID is overwritten for every contact scanned. On a match it names the network
			// where the member was found. With no match it holds the last network scanned, or
			// stays empty when there are no networks.
			NetID = string.Empty;
			foreach (INetworkBase net in Networks)
				foreach (IContactBase cont in net.Contacts)
				{
					NetID = net.NetID;
					// A status of -1 means any status. Any other value must equal the contact's
					// Status exactly. The result is a new MemberNode, so changing it does not
					// change the node shown in the panel.
					if ((cont.UserID == userID) && (status == cont.Status) && (status != -1))
						return new MemberNode(cont.UserID, cont.Alias, cont.FirstName, cont.LastName, cont.Email, cont.Status, cont.InviteStatus);
					else
						if ((cont.UserID == userID) && (status == -1))
							return new MemberNode(cont.UserID, cont.Alias, cont.FirstName, cont.LastName, cont.Email, cont.Status, cont.InviteStatus);
				}

			return null;
		}

		/// <summary>
		/// Returns a network with proper ID
		/// </summary>
		/// <param name="netID">Network ID</param>
		/// <returns>Network object</returns>
		public INetworkBase LookUpNetwork(string netID)
		{
			return InnerLookUpNetwork(netID);
		}

		// See LookUpNetwork.
		private INetworkBase InnerLookUpNetwork(string netID)
		{
			foreach (INetworkBase net in Networks)
				if (net.NetID == netID)
					return net;

			return null;
		}

		/// <summary>
		/// Is invoked when a user is logged and not logged
		/// </summary>
		/// <param name="isLoggedIn">true if a user is logged in, false if a user is loged out</param>
		public void LogStateChanged(bool isLoggedIn)
		{
      if (isLoggedIn)
      {
          // Each step has its own try block, so a plugin failure does not stop the route rules
          // from being applied.
          try
          {
							if (LeafClientApp.PluginManager != null)
								LeafClientApp.PluginManager.Start();
          }
            catch
            {
            }
      	try
      	{
      		LeafClientApp.P2PManager.P2PClient.ApplyRouteRules(((ObdaRa.Utils.Options.IAgentP2PData)RallaLix.UI.Utils.Options.Instance.P2POptions).EnableFireWall);
      	}
      	catch { }
      }
      else
      {
        try
        {
					if (LeafClientApp.PluginManager != null)
						LeafClientApp.PluginManager.Stop();
        }
        catch
        {
        }
      	try
      	{
      		// On logout the route rules are applied with false, whatever the firewall option is.
      		LeafClientApp.P2PManager.P2PClient.ApplyRouteRules(false);
      	}
      	catch { }
        UIResetP2PConnError();
      }
		}

		/// <summary>
		/// Starts a p2p connection for all networks
		/// </summary>
    public void P2PConnectToAll()
		{
			foreach (INetworkBase net in Networks)
				this.P2PConnect(net, true, false);
		}

		/// <summary>
		/// Starts a p2p connection for a network
		/// </summary>
		/// <param name="network">An object of network</param>
		/// <param name="IsConnected">true to connect or false to disconnect</param>
		/// <param name="IsQuestion">true to show a message, otherwise is false</param>
    public void P2PConnect(INetworkBase network, bool IsConnected, bool IsQuestion)
		{
			if (IsConnected)
				Openp2pConnection(network, null);
			
			if (!IsConnected)
			{
				// Without a question, a disconnect proceeds as if the user answered Yes.
				DialogResult res = DialogResult.Yes;

        if (IsQuestion)
        {
          SafetyWindowShower<QuestionForm> qForm = new SafetyWindowShower<QuestionForm>();

          res = qForm.Show(Owner, TypeIcon.Question, NorvaLor.Resources.DEFAULT_CAPTION, string.Format(NorvaLor.Resources.DISCONNECT_NETWORK_QUESTION, network.NetworkName)).DialogResult;
        }

        if (res == DialogResult.Yes)
        {
          Closep2pConnection(network, null);
        }
      }

			// Queued connection errors are cleared after every connect or disconnect request.
			UIResetP2PConnError();
		}

		/// <summary>
		/// Starts a p2p connection with a member once
		/// </summary>
		/// <param name="userId">A member's ID</param>
		/// <returns>true if all seccessful</returns>
		public bool P2PConnect(string userId)
		{
			bool retVal = false;

			foreach (INetworkBase net in Networks)
			{
				MemberNode cont = (MemberNode)net.Contacts.GetObjectById(userId);
				if (cont != null)
				{
					Openp2pConnection(net, cont);
					// Returns true when the member is listed in at least one network, even if
					// Openp2pConnection changed nothing because P2P is not running.
					retVal = true;
				}
			}

			UIResetP2PConnError();

			return retVal;
		}

		/// <summary>
		/// Disconnects a p2p connection with a member
		/// </summary>
		/// <param name="userId">A member's ID</param>
		/// <returns>true if all seccessful</returns>
		public bool P2PDisconnect(string userId)
        {
			bool retVal = false;

			foreach (INetworkBase net in Networks)
			{
				MemberNode cont = (MemberNode)net.Contacts.GetObjectById(userId);
				if (cont != null)
				{
					Closep2pConnection(net, cont);
					// Returns true when the member is listed in at least one network, even if
					// nothing was closed because P2P is not running.
					retVal = true;
				}
			}

			UIResetP2PConnError();

			return retVal;
		}

    /// <summary>
    /// Checks if there is a member of some network with the specified ip
    /// </summary>
    /// <param name="IP">An IP address of a device</param>
    /// <returns>true if there is a member with that ip, otherwise false</returns>
    public bool VerifyHost(string IP)
    {
		ReadOnlyNetworkCollection networks = this.Networks;
		foreach (INetworkBase net in networks)
          if (net.Contacts.GetObjectByIP(IP) != null)
            return true;

      return false;
    }

    /// <summary>
    /// Checks if there is an equaliation by ip with some network host is loged in RallaLix
    /// </summary>
    /// <param name="IP">An IP addrees of a device</param>
    /// <returns>true if there is a member with that ip and he has been sucsessful pinged RallaLix, otherwise false</returns>
    public bool VerifyConnection(string IP)
    {
		ReadOnlyNetworkCollection networks = this.Networks;
		foreach (INetworkBase net in networks)
      {
        IContactBase cb = net.Contacts.GetObjectByIP(IP);
        if (cb != null)
        {
          // A matching IP alone is not enough. The host must also have answered a ping or pass the
          // share container's connection check.
          if (Configuration.IsPinged(IP) || BelvaTro.ShareContainer.CheckConnection(IP))
            return true;
        }
      }

      return false;
    }

		#region IData2 implementation

		/// <summary>
		/// Returns a contact object with the specified identifier
		/// </summary>
		/// <param name="userId">A contact ID</param>
		/// <returns>The contact object if found, otherwise null</returns>
		public IContactBase GetUser(string userId)
		{
			foreach (INetworkBase net in Networks)
			{
				// Unlike LookUpMember, this returns the node held by the panel, not a copy.
				MemberNode cont = (MemberNode)net.Contacts.GetObjectById(userId);
				if (cont != null)
					return cont;
			}

			return null;
		}

		/// <summary>
		/// Returns a collection of peers staying in a memter panel
		/// </summary>
		/// <returns>peers collection</returns>
        public ContactCollection GetPeers(bool onlyconnected)
        {
            ContactCollection col = new ContactCollection();

			foreach (INetworkBase net in Networks)
			{
				foreach (MemberNode cont in net.Contacts)
				{
                    // The placeholder entry is never counted, whether or not only connected peers
                    // are asked for.
                    if (onlyconnected && cont.IsConnected && cont.UserID != ObdaRa.Utils.DEFAULTID.DefMember)
                    {
                        col.Add(cont);
                    }
                    else if (!onlyconnected && cont.UserID != ObdaRa.Utils.DEFAULTID.DefMember)
                    {
                        col.Add(cont);
                    }
				}
			}

            return col;
		}

		/// <summary>
		/// Returns a contact object by ip address
		/// </summary>
		/// <param name="ip">A contact's ip address</param>
		/// <returns>The contact object if found, otherwise null</returns>
		public IContactBase GetUserByIp(string ip)
		{
			foreach (INetworkBase net in Networks)
			{
				MemberNode cont = (MemberNode)net.Contacts.GetObjectByIP(ip);
				if (cont != null)
					return cont;
			}

			return null;
		}

		#endregion
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets MainForm object where MainPanel placed
		/// </summary>
		public MainForm Owner
		{
			get{ return owner; }
			set{ owner = value; }
		}

		public LeafQueue<string, string> P2PErrors
		{
			get{ return p2pErrors; }
		}

		#endregion

		#region Data

		/// <summary>
		/// Clears collection of network and their items
		/// </summary>
		public void Dispose()
		{
			// Clears the list without disposing the viewers. ClearNetworks is the path that
			// disposes each one.
			netCollection.Clear();
		}
		#endregion
	}
}
