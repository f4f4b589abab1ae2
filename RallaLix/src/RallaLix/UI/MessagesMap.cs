using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Services.Protocols;

using BelvaTro;
using ObdaRa.Utils;
using ObdaRa.Utils.Options;
using p2pclient;
using RallaLix.LeafService;
using RallaLix.Model;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;
using RallaLix.Properties;
using RallaLix.UI.Controls;
using RallaLix.UI.Utils;
using RallaLix.VellaVel;

namespace RallaLix.UI
{
    /// <summary>
    /// The session worker. Its thread runs MainThreadStates task by task from login to logout:
    /// the web service, the login, the version check, the P2P engine, the network list, then the
    /// message loop, which turns the service's notifications into UI messages, the queued local
    /// notifications into web calls, and the members' connection tasks into P2P connections.
    /// Everything reaches the UI through MainForm.Update.
    /// </summary>
    public class MessagesMap
    {
        #region Fields

        private const int CONNECTION_PORT = 6887;

        private MainThreadStates states = new MainThreadStates();
        private Thread workThread;
        private volatile bool isAlive;
        private AutoResetEvent wakeUp = new AutoResetEvent(false);
        private Queue<object> messages = new Queue<object>();

        private CalmeTroervice service;
        private bool isInitApp;
        private bool isShareStarted;
        private volatile bool isLicenseRefused;
        private string licenseError = string.Empty;
        private int stopMessage;
        private string stopError;

        /// <summary>
        /// Members whose connection is being opened, as "userId|netId".
        /// </summary>
        private List<string> openingConns = new List<string>();

        #endregion

        public MessagesMap()
        {
            LeafClientApp.Locker.P2PLocker.OnStart += new Locker.Tick(P2PLocker_OnStart);
        }

        #region Public Interface

        /// <summary>
        /// Starts a session for the user in DalvaViaConfiguration's UserSettings.
        /// </summary>
        public void StartWorkThread()
        {
            states.Dispose();
            states.SetState(UserAction.LogIn);
            lock (messages)
            {
                messages.Clear();
            }
            isInitApp = false;
            isLicenseRefused = false;
            stopMessage = 0;
            stopError = null;
            isAlive = true;

            workThread = new Thread(new ThreadStart(WorkThread));
            workThread.IsBackground = true;
            workThread.Start();
        }

        /// <summary>
        /// Ends the session; the thread reports LOGOUTSUCCESSFUL or RESTARTAPP when it is done.
        /// </summary>
        public void StopWorkThread(UserAction userAction)
        {
            states.SetState(userAction);
            wakeUp.Set();
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        public UserAction UserAction
        {
            get { return states.GetUState(); }
        }

        /// <summary>
        /// Queues a Local*Notification; the message loop makes its web call.
        /// </summary>
        public void AddMessage(object message)
        {
            lock (messages)
            {
                messages.Enqueue(message);
            }
            wakeUp.Set();
        }

        public void ConnectionLost()
        {
            states.SetState(StmError.CONNECTION | StmError.NET_CONN);
            wakeUp.Set();
        }

        /// <summary>
        /// Accepts an incoming named connection of a member of netId.
        /// </summary>
        public void OpenNamedConn(string userId, string netId, string nconn, int encrypt, string name)
        {
            Hashtable parametrs = new Hashtable();
            parametrs["UserID"] = userId;
            parametrs["NetID"] = netId;
            parametrs["NConn"] = nconn;
            parametrs["Encrypt"] = encrypt;
            parametrs["Name"] = name;
            P2PConnection.Start(parametrs, new P2PConnectDelegate(P2PConnect));
        }

        /// <summary>
        /// The member's side has gone: its connection, routes and shares are closed.
        /// </summary>
        public void CloseNamedConn(string userId, string netId, string nconn, bool retry, string name)
        {
            CloseConnection(userId);

            ChangeConnectionEventArgs args = new ChangeConnectionEventArgs(30);
            args.hash["UserID"] = userId;
            args.hash["NetID"] = string.Empty;
            args.hash["RETRY"] = retry;
            PostMessage(args);

            args = new ChangeConnectionEventArgs(Msg.WM_USER_P2PDISCONNECTED);
            args.hash["UserID"] = userId;
            args.hash["NetID"] = netId;
            args.hash["IncomConn"] = true;
            args.hash["msg"] = string.Empty;
            PostMessage(args);
        }

        public void RejectNamedConn(string userId, string netId, string nconn, int encrypt, string name)
        {
            P2PClient.RejectNamedConn(userId, nconn, "not a member");
        }

        #endregion

        #region Work thread

        private void WorkThread()
        {
            StmTask task;
            do
            {
                task = states.GetNextState();
                Configuration.ToConsole("MessagesMap, task {0}.", task);
                try
                {
                    switch (task)
                    {
                        case StmTask.INIT_WEB:
                            InitializeWeb();
                            break;
                        case StmTask.INIT_CONN:
                            states.SetState(service.ConfigureService() ? StmError.NONE : StmError.CONNECTION | StmError.WEB_CONN);
                            break;
                        case StmTask.VRF_LICENSING_S:
                        case StmTask.VRF_LICENSING_R:
                            states.SetState(isLicenseRefused ? StmError.LICENSING : StmError.NONE);
                            break;
                        case StmTask.LOGIN:
                            LogIn();
                            break;
                        case StmTask.VRF_VERSION:
                            VerifyVersion();
                            break;
                        case StmTask.INIT_P2P:
                            StartP2P();
                            break;
                        case StmTask.INIT_NET_LIST:
                            LoadNetworks();
                            break;
                        case StmTask.VRF_P2P_CONN:
                            states.SetState(LeafClientApp.P2PManager.P2PState == P2PState.P2P_RUN ? StmError.NONE : StmError.INIT_P2P);
                            break;
                        case StmTask.MSG_RECEIVING:
                            ReceiveMessages();
                            break;
                        case StmTask.MSG_LOOP:
                            wakeUp.WaitOne(TimeSpan.FromMilliseconds(Settings.Default.WORKING_THREAD_LIFETIME), false);
                            break;
                        case StmTask.ERROR_NET_CONN:
                            OnConnectionLost();
                            break;
                        case StmTask.VRF_NET_CONN:
                        case StmTask.VRF_WEB_CONN:
                            VerifyConnection(task);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Configuration.ToConsole("MessagesMap, {0}: {1}", task, e);
                    states.SetState(IsConnectionError(e) ? StmError.CONNECTION | StmError.WEB_CONN : StmError.WEB_METHOD);
                }
            }
            while (task != StmTask.STOPED);

            Finish();
        }

        private void InitializeWeb()
        {
            UserSettings user = DalvaViaConfiguration.Instance.UserSettings;
            service = CalmeTroervice.InitializeService(user.Name, user.Password);
            LeafClientApp.CalmeTroervice = service;
            states.SetState(StmError.NONE);
        }

        /// <summary>
        /// A refused password stops the session with the login error; no connection is handled
        /// by ERROR_NET_CONN.
        /// </summary>
        private void LogIn()
        {
            UserSettings user = DalvaViaConfiguration.Instance.UserSettings;
            try
            {
                service.login(user.Name);
            }
            catch (Exception e)
            {
                Configuration.ToConsole("MessagesMap, login: {0}", e.Message);
                if (IsConnectionError(e))
                {
                    states.SetState(StmError.CONNECTION | StmError.WEB_CONN);
                }
                else
                {
                    stopMessage = Msg.WM_USER_LOGINERROR;
                    states.SetState(StmError.LOGIN);
                }
                return;
            }

            Contact contact = service.getContact(user.Name);
            user.FirstName = contact.fname;
            user.LastName = contact.lname;
            user.Email = contact.email;
            user.Alias = StringUtils.IsEmpty(contact.alias) ? user.Name : contact.alias;
            user.LocalUserSettings = Path.Combine(((Configuration)DalvaViaConfiguration.Instance).ApplicationData, user.Name);
            Directory.CreateDirectory(user.LocalUserSettings);
            states.SetState(StmError.NONE);
        }

        /// <summary>
        /// After a restored web connection only the restore is reported; otherwise an update the
        /// user takes ends the session.
        /// </summary>
        private void VerifyVersion()
        {
            if (states.GetError() == StmError.WEB_CONN_RESTORE)
            {
                PostMessage(new UIEventArgs(Msg.WM_USER_CONNECTION_RESTORED));
                return;
            }
            if (!LeafClientApp.IsAppVersionValid(true))
            {
                states.SetState(UserAction.Exit);
                states.SetState(StmError.VERSION);
                return;
            }
            states.SetState(StmError.NONE);
        }

        /// <summary>
        /// Logs the user in at the P2P engine and starts the share server. A failed start asks
        /// for an automatic restart, which Main counts; a refused licence stops the session.
        /// </summary>
        private void StartP2P()
        {
            P2PManager manager = LeafClientApp.P2PManager;
            if (manager.P2PState != P2PState.P2P_RUN)
            {
                P2PClientManager.SetParam(P2PClientManager.PARAM_PEER_HOST, Settings.Default.PARAM_PEER_HOST);
                P2PClientManager.SetParam(P2PClientManager.PARAM_PEER_PORT, (int)Settings.Default.PARAM_PEER_PORT);
                P2PClientManager.SetParam(P2PClientManager.PARAM_EVENT_HOST, Settings.Default.PARAM_EVENT_HOST);
                P2PClientManager.SetParam(P2PClientManager.PARAM_EVENT_PORT, (int)Settings.Default.PARAM_EVENT_PORT);

                manager.P2PListener = new P2PListener(new P2PListener.LicenseError(OnLicenseError), new P2PListener.NewConnection(OnNewConnection),
                    new P2PListener.CloseConnection(OnBeforeCloseConnection), new P2PListener.CloseConnection(OnCloseConnection),
                    new P2PListener.LostServerConnection(OnLostServerConnection), new P2PListener.RestoreServerConnection(OnRestoreServerConnection),
                    new P2PListener.Terminate(OnTerminate), new P2PListener.Terminated(OnTerminated));
                manager.P2PAdapterListener = new P2PAdapterListener(new P2PAdapterListener.Opened(OnAdapterOpened),
                    new P2PAdapterListener.NetworkDataChanged(OnNetworkDataChanged), new P2PAdapterListener.Closed(OnAdapterClosed));

                // The options as they were last saved reach the engine before it logs in.
                ((IAgentOptions)Options.Instance).SetApplicationOptions();
                ((IAgentOptions)Options.Instance).SetProxyOptions();

                UserSettings user = DalvaViaConfiguration.Instance.UserSettings;
                if (P2PClient.Start(user.Name, user.Password, manager.P2PListener, manager.P2PAdapterListener) < 0)
                {
                    if (isLicenseRefused)
                    {
                        states.SetState(StmError.INIT_P2P | StmError.LICENSING);
                    }
                    else
                    {
                        states.SetState(UserAction.Restart);
                        states.SetState(StmError.INIT_P2P);
                    }
                    return;
                }
                manager.P2PState = P2PState.P2P_RUN;
                user.Ip = P2PClient.GetIp();

                Hashtable userData = new Hashtable();
                userData["LocalSettings"] = user.LocalUserSettings;
                userData["ApplicationData"] = ((Configuration)DalvaViaConfiguration.Instance).ApplicationData;
                userData["Username"] = user.Name;
                userData["Subusername"] = user.Alias;
                ShareContainer.OnShareEvent += new ShareEventHandler(OnShareEvent);
                ShareContainer.Start(userData, LeafClientApp.PluginManager);
                isShareStarted = true;

                // P2P runs, so an automatic restart that led here has done its job.
                if (((IAgentAppData)Options.Instance.AppOptions).SessionInfo.RestartCounter > 0)
                {
                    ((IAgentAppData)Options.Instance.AppOptions).SessionInfo.RestartCounter = 0;
                    Options.Instance.SaveOptions();
                }
            }
            states.SetState(StmError.NONE);
        }

        /// <summary>
        /// Posts every network and member as the panel shows them. The first list completes the
        /// login; a later one replaces the list after a lost network connection.
        /// </summary>
        private void LoadNetworks()
        {
            UserSettings user = DalvaViaConfiguration.Instance.UserSettings;
            object[] networks = service.getNetworks(user.Name);

            if (isInitApp)
            {
                PostMessage(new UIEventArgs(Msg.WM_USER_MEMBERCLEAR));
            }
            foreach (Network network in networks)
            {
                PostNetwork(network);
            }
            LeafClientApp.IsInitNetList = true;

            if (!isInitApp)
            {
                isInitApp = true;
                PostMessage(new UIEventArgs(Msg.WM_USER_INITAPP));
                PostMessage(new UIEventArgs(Msg.WM_USER_LOGINSUCCESSFUL));
            }
            else
            {
                PostMessage(new UIEventArgs(Msg.WM_USER_CONNECTION_RESTORED));
            }

            // Networks set to connect automatically open their members' connections.
            foreach (Network network in networks)
            {
                INetworkBase net = Data.Networks.GetObjectById(network.id.ToString());
                if (net != null && net.AutoConnect)
                {
                    UIEventArgs args = new NetworkEventArgs(5);
                    args.hash["NetID"] = net.NetID;
                    PostMessage(args);
                }
            }
            states.SetState(StmError.NONE);
        }

        /// <summary>
        /// One pass of the message loop: the queued local notifications, the service's
        /// notifications, then the members' connection tasks.
        /// </summary>
        private void ReceiveMessages()
        {
            object message;
            while ((message = NextMessage()) != null)
            {
                try
                {
                    ProcessLocalNotification(message);
                }
                catch (Exception e)
                {
                    Configuration.ToConsole("MessagesMap, {0}: {1}", message.GetType().Name, e.Message);
                    if (IsConnectionError(e))
                    {
                        lock (messages)
                        {
                            messages.Enqueue(message);
                        }
                        throw;
                    }
                }
            }

            foreach (NotificationFlatten notification in service.getNotificationsFlatten(DalvaViaConfiguration.Instance.UserSettings.Name))
            {
                ProcessNotification(notification);
            }

            ProcessConnectionTasks();
            states.SetState(StmError.NONE);
        }

        /// <summary>
        /// Before the login completed a lost connection is a login error; afterwards the worker
        /// waits for the connection to come back.
        /// </summary>
        private void OnConnectionLost()
        {
            if (!states.IsLoggedIn)
            {
                stopMessage = Msg.WM_USER_LOGINNETERROR;
                states.SetState(StmTask.STOPING);
                return;
            }
            PostMessage(new UIEventArgs(Msg.WM_USER_CONNECTION_LOST));
            states.SetState((states.GetError() & StmError.NET_CONN) == StmError.NET_CONN ? StmTask.VRF_NET_CONN : StmTask.VRF_WEB_CONN);
        }

        private void VerifyConnection(StmTask task)
        {
            wakeUp.WaitOne(TimeSpan.FromMilliseconds(Settings.Default.WORKING_THREAD_LIFETIME), false);
            if (service.VerifyConnection())
            {
                states.SetState(task == StmTask.VRF_WEB_CONN ? StmError.WEB_CONN_RESTORE : StmError.NONE);
            }
        }

        /// <summary>
        /// Ends the session: P2P and shares stop, the panel is cleared, and the UI gets the
        /// message for what ended it.
        /// </summary>
        private void Finish()
        {
            P2PManager manager = LeafClientApp.P2PManager;
            UserAction userAction = states.GetUState();
            if (manager.P2PState == P2PState.P2P_RUN)
            {
                manager.P2PState = P2PState.P2P_STOP;
                P2PClient.Stop();
            }
            if (isShareStarted)
            {
                isShareStarted = false;
                ShareContainer.OnShareEvent -= new ShareEventHandler(OnShareEvent);
                ShareContainer.Stop((userAction & UserAction.Exit) == UserAction.Exit);
            }
            lock (openingConns)
            {
                openingConns.Clear();
            }
            LeafClientApp.CalmeTroervice = null;
            service.Dispose();

            PostMessage(new UIEventArgs(Msg.WM_USER_MEMBERCLEAR));
            PostMessage(new UIEventArgs(Msg.WM_USER_REQCLEARSYSTRAYNOTIFY));
            LeafClientApp.Locker.P2PLocker.IsLocked = false;

            isAlive = false;
            if (isLicenseRefused)
            {
                stopError = licenseError;
            }
            if (stopError != null)
            {
                UIEventArgs args = new UIEventArgs(Msg.WM_USER_ERROR_ON_PAGE);
                args.hash["MessageError"] = stopError;
                args.hash["IconType"] = (int)RallaLix.Model.utils.UI.TypeIcon.Error;
                PostMessage(args);
            }
            if (stopMessage != 0)
            {
                PostMessage(new UIEventArgs(stopMessage));
            }
            else if ((userAction & (UserAction.Exit | UserAction.Restart)) != UserAction.None)
            {
                PostMessage(new UIEventArgs(Msg.WM_USER_RESTARTAPP));
            }
            else
            {
                PostMessage(new UIEventArgs(Msg.WM_USER_LOGOUTSUCCESSFUL));
            }
        }

        #endregion

        #region Notifications

        /// <summary>
        /// The web call each local notification stands for, and what the panel shows after it.
        /// </summary>
        private void ProcessLocalNotification(object message)
        {
            DeleteNetworkMemberNotification local = message as DeleteNetworkMemberNotification;
            if (message is LocalAcceptNetworkNotification)
            {
                service.acceptNetworkInvite(local.network.Value, local.username);
                PostNetwork(service.getNetwork(local.network.Value));
            }
            else if (message is LocalDeleteMemberNotification)
            {
                // The user leaving the network.
                service.leaveNetwork(local.network.Value, local.username);
                PostNetworkRemoved(local.network.ToString());
            }
        }

        private void ProcessNotification(NotificationFlatten notification)
        {
            string netId = notification.network.ToString();
            Configuration.ToConsole("MessagesMap, notification {0} network {1} member {2}.", (NotificationType)notification.type, netId, notification.member);
            switch ((NotificationType)notification.type)
            {
                case NotificationType.InviteNetwork:
                    {
                        Network network = service.getNetwork(notification.network.Value);
                        ContactCollection contacts = new ContactCollection();
                        foreach (Member member in network.members)
                        {
                            contacts.Add(new MemberNode(member.contact, member.status.Value));
                        }
                        UIEventArgs args = new NetworkEventArgs(Msg.WM_USER_REQADD);
                        args.hash["NetID"] = netId;
                        args.hash["NetName"] = network.name;
                        args.hash["NetOwner"] = network.owner;
                        args.hash["Contacts"] = contacts;
                        PostMessage(args);
                        break;
                    }
                case NotificationType.AddNetworkMember:
                case NotificationType.SignupNetworkMember:
                    {
                        Member member = FindMember(service.getNetwork(notification.network.Value), notification.member);
                        if (Data.Networks.GetObjectById(netId) == null || member == null)
                            break;
                        if (Data.Networks.GetObjectById(netId).Contacts.GetObjectById(notification.member) == null)
                        {
                            PostMember(member, netId);
                        }
                        else
                        {
                            UIEventArgs args = new ContactEventArgs(Msg.WM_USER_MEMBERUDATE);
                            args.hash["NetID"] = netId;
                            args.hash["UserID"] = notification.member;
                            args.hash["Status"] = member.status.Value;
                            PostMessage(args);
                        }
                        break;
                    }
                case NotificationType.UpdateMemberContact:
                    {
                        Member member = FindMember(service.getNetwork(notification.network.Value), notification.member);
                        if (member == null)
                            break;
                        UIEventArgs args = new ContactEventArgs(45);
                        args.hash["NetID"] = netId;
                        args.hash["User"] = new MemberNode(member.contact, member.status.Value);
                        args.hash["PrevUserID"] = notification.member;
                        PostMessage(args);
                        break;
                    }
                case NotificationType.DeleteNetworkMember:
                case NotificationType.DeclineNetworkInvite:
                    if (notification.member == DalvaViaConfiguration.Instance.UserSettings.Name)
                        PostNetworkRemoved(netId);
                    else
                        PostMemberRemoved(notification.member, netId);
                    break;
                case NotificationType.DeleteNetwork:
                    PostNetworkRemoved(netId);
                    break;
            }
        }

        private Member FindMember(Network network, string userId)
        {
            foreach (Member member in network.members)
            {
                if (member.contact.username == userId)
                    return member;
            }
            return null;
        }

        private void PostNetwork(Network network)
        {
            UIEventArgs args = new NetworkEventArgs(Msg.WM_USER_MEMBERADD);
            args.hash["NetID"] = network.id.ToString();
            args.hash["NetName"] = network.name;
            args.hash["NetOwner"] = network.owner;
            PostMessage(args);

            foreach (Member member in network.members)
            {
                PostMember(member, network.id.ToString());
            }
        }

        private void PostMember(Member member, string netId)
        {
            UIEventArgs args = new ContactEventArgs(Msg.WM_USER_MEMBERADD);
            args.hash["User"] = new MemberNode(member.contact, member.status.Value);
            args.hash["NetID"] = netId;
            PostMessage(args);
        }

        private void PostNetworkRemoved(string netId)
        {
            UIEventArgs args = new NetworkEventArgs(Msg.WM_USER_MEMBERDEL);
            args.hash["NetID"] = netId;
            PostMessage(args);
        }

        private void PostMemberRemoved(string userId, string netId)
        {
            UIEventArgs args = new ContactEventArgs(Msg.WM_USER_MEMBERDEL);
            args.hash["UserID"] = userId;
            args.hash["NetID"] = netId;
            PostMessage(args);
        }

        private object NextMessage()
        {
            lock (messages)
            {
                return messages.Count > 0 ? messages.Dequeue() : null;
            }
        }

        #endregion

        #region P2P connections

        /// <summary>
        /// Opens the connections of the members MainPanel marked to open, and closes those marked
        /// to close; the P2P locker is released once no connection is being opened.
        /// </summary>
        private void ProcessConnectionTasks()
        {
            List<string[]> tasks = (List<string[]>)InvokeHelper.Invoke(LeafClientApp.MainWindow, () =>
            {
                List<string[]> found = new List<string[]>();
                foreach (INetworkBase net in Data.Networks)
                {
                    foreach (IContactBase contact in net.Contacts)
                    {
                        if (contact.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_OPEN || contact.VirtualConn.ConnTask == P2PCONN_TASK.P2PCONN_TASK_CLOSE)
                            found.Add(new string[] { contact.UserID, net.NetID, contact.VirtualConn.ConnTask.ToString() });
                    }
                }
                return found;
            });

            foreach (string[] task in tasks)
            {
                string key = task[0] + "|" + task[1];
                if (task[2] == P2PCONN_TASK.P2PCONN_TASK_CLOSE.ToString())
                {
                    CloseConnection(task[0]);
                    ChangeConnectionEventArgs args = new ChangeConnectionEventArgs(29);
                    args.hash["UserID"] = task[0];
                    PostMessage(args);
                    continue;
                }
                lock (openingConns)
                {
                    if (openingConns.Contains(key))
                        continue;
                    openingConns.Add(key);
                }
                Hashtable parametrs = new Hashtable();
                parametrs["UserID"] = task[0];
                parametrs["NetID"] = task[1];
                P2PConnection.Start(parametrs, new P2PConnectDelegate(P2PConnect));
            }
            ReleaseP2PLocker();
        }

        /// <summary>
        /// Runs on a pool thread for P2PConnection: opens (or, with "NConn", accepts) the engine
        /// connection; P2PConnection.Connected adds the routes and the share rules inside the
        /// call. The panel gets the connection and the network opened, or the error.
        /// </summary>
        private void P2PConnect(Hashtable parametrs, P2PConnPgrsHandler progressHandler, ref ChangeConnectionEventArgs connError)
        {
            string userId = (string)parametrs["UserID"];
            string netId = (string)parametrs["NetID"];
            bool isIncoming = parametrs.ContainsKey("NConn");
            P2PConnInfo info = new P2PConnInfo(DalvaViaConfiguration.Instance.UserSettings.Name);
            int rc;
            if (isIncoming)
            {
                rc = P2PClient.OpenNamedConn(userId, (string)parametrs["NConn"], progressHandler, ref info);
            }
            else
            {
                rc = P2PClient.OpenEnctypeConn(userId, Convert.ToInt32(((IAgentP2PData)Options.Instance.P2POptions).Encryption), progressHandler, ref info);
            }

            if (rc >= 0)
            {
                ChangeConnectionEventArgs args = new ChangeConnectionEventArgs(31);
                args.hash["UserID"] = userId;
                args.hash["NetID"] = netId;
                args.hash["IP"] = info.peerIp;
                args.hash["RESULT"] = 0;
                args.hash["USE_MGR"] = true;
                PostMessage(args);

                // The opener connects the shares; the accepting side opens the network when the
                // member's share connection arrives (OnShareEvent), so the two never cross.
                if (!isIncoming)
                {
                    args = new ChangeConnectionEventArgs(Msg.WM_USER_P2PCONNECTED);
                    args.hash["NetID"] = new List<string>(new string[] { netId });
                    args.hash["UserID"] = userId;
                    args.hash["IncomConn"] = false;
                    PostMessage(args);
                }
            }
            else
            {
                connError = new ChangeConnectionEventArgs(10);
                connError.hash["UserID"] = userId;
                connError.hash["NetID"] = netId;
                connError.hash["Conn_Error"] = string.Format("{0} ({1})", NorvaLor.Resources.COULD_NOT_CONNECT, rc);
                PostMessage(connError);
            }

            lock (openingConns)
            {
                openingConns.Remove(userId + "|" + netId);
            }
            ReleaseP2PLocker();
        }

        /// <summary>
        /// Closes the engine connection to the member and the routes P2PConnection added for it.
        /// </summary>
        private void CloseConnection(string userId)
        {
            P2PClient.DelRouteRule(P2PClientManager.ROUTER_PEER_IP, 0, null, CONNECTION_PORT, P2PClientManager.PROTOCOL_TCP, P2PClientManager.ROUTER_INDIRECTION, userId);
            P2PClient.DelRouteRule(null, 0, P2PClientManager.ROUTER_PEER_IP, CONNECTION_PORT, P2PClientManager.PROTOCOL_TCP, P2PClientManager.ROUTER_OUTDIRECTION, userId);
            ShareContainer.SetVpnRule(userId, string.Empty, false, true);
            ShareContainer.SetVpnRule(userId, string.Empty, false, false);
            ShareContainer.SetFileRule(userId, string.Empty, false, true);
            ShareContainer.SetFileRule(userId, string.Empty, false, false);
            P2PClient.CloseConn(userId);
        }

        private void ReleaseP2PLocker()
        {
            lock (openingConns)
            {
                if (openingConns.Count == 0)
                    LeafClientApp.Locker.P2PLocker.IsLocked = false;
            }
        }

        private void P2PLocker_OnStart(object state)
        {
            wakeUp.Set();
        }

        #endregion

        #region Engine and share events

        private void OnLicenseError(int errid, string errstr)
        {
            Configuration.ToConsole("MessagesMap, licence refused: {0} {1}", errid, errstr);
            licenseError = errstr;
            isLicenseRefused = true;
            wakeUp.Set();
        }

        private void OnNewConnection(string peerName, string conn, int enctype, string appData)
        {
            UIEventArgs args = new UIEventArgs(11);
            args.hash["UserID"] = peerName;
            args.hash["NConn"] = conn;
            args.hash["Encrypt"] = enctype;
            PostMessage(args);
        }

        private void OnBeforeCloseConnection(string peerName, string conn, int type)
        {
            Configuration.ToConsole("MessagesMap, closing connection of {0}.", peerName);
        }

        private void OnCloseConnection(string peerName, string conn, int type)
        {
            UIEventArgs args = new UIEventArgs(12);
            args.hash["UserID"] = peerName;
            PostMessage(args);
        }

        private void OnLostServerConnection()
        {
            PostMessage(new UIEventArgs(Msg.WM_USER_CONNECTION_SERVER_LOST));
        }

        private void OnRestoreServerConnection()
        {
            PostMessage(new UIEventArgs(Msg.WM_USER_CONNECTION_RESTORED));
        }

        /// <summary>
        /// The user logged in elsewhere (flag 1) or the engine stopped: the session ends.
        /// </summary>
        private void OnTerminate(int flag)
        {
            Configuration.ToConsole("MessagesMap, P2P terminated, flag {0}.", flag);
            StopWorkThread(UserAction.LogOut);
        }

        private void OnTerminated()
        {
        }

        private void OnAdapterOpened()
        {
        }

        /// <summary>
        /// The engine's address goes to the virtual adapter.
        /// </summary>
        private bool OnNetworkDataChanged(string ip, string mask, string gateway, int metric)
        {
            using (NetworkAdapterConfiguration adapter = new NetworkAdapterConfiguration(Settings.Default.ADAPTER_ID))
            {
                return adapter.SetIP(ip, mask) && adapter.SetGateway(gateway, metric);
            }
        }

        private void OnAdapterClosed()
        {
        }

        /// <summary>
        /// The share manager's events under MainPanel's ids.
        /// </summary>
        private void OnShareEvent(Hashtable data)
        {
            UIEventArgs args = null;
            switch ((string)data["typeCallback"])
            {
                case "ChangeOfShares":
                    // MainPanel passes its "IP" entry on as the member's user id.
                    args = new UIEventArgs(28);
                    args.hash["NetID"] = new List<string>(new string[] { (string)data["netId"] });
                    args.hash["IP"] = data["userId"];
                    break;
                case "ChatMessage":
                    args = new UIEventArgs(46);
                    args.hash["userId"] = data["userId"];
                    args.hash["Message"] = data["message"];
                    break;
                case "ConnectDisconnect":
                    // A member's share connection opens the network here once; opening it
                    // connects the shares back, which the member then finds already open.
                    if ((bool)data["IsOpen"] && (bool)data["IsIncomConn"] && !IsOpen((string)data["userId"], (string)data["netId"]))
                    {
                        args = new ChangeConnectionEventArgs(Msg.WM_USER_P2PCONNECTED);
                        args.hash["NetID"] = new List<string>(new string[] { (string)data["netId"] });
                        args.hash["UserID"] = data["userId"];
                        args.hash["IncomConn"] = true;
                    }
                    else if (!(bool)data["IsOpen"])
                    {
                        args = new ChangeConnectionEventArgs(8);
                        args.hash["UserID"] = data["userId"];
                        args.hash["NetID"] = data["netId"];
                    }
                    break;
                case "ConnectionError":
                    foreach (string netId in (List<string>)data["networkId"])
                    {
                        ChangeConnectionEventArgs error = new ChangeConnectionEventArgs(10);
                        error.hash["UserID"] = ReallyP2PConnMap.GetUserIdByIp((string)data["hostName"]);
                        error.hash["NetID"] = netId;
                        error.hash["Conn_Error"] = string.Format("{0} ({1})", NorvaLor.Resources.COULD_NOT_CONNECT, data["errortype"]);
                        PostMessage(error);
                    }
                    break;
                case "XboxConnectedForMe":
                    args = new UIEventArgs(34);
                    break;
                case "XboxConectedForOther":
                    args = new UIEventArgs(38);
                    break;
                case "XboxDiconectedForOther":
                    args = new UIEventArgs(39);
                    break;
                case "ConnectedXboxClient":
                    args = new UIEventArgs(41);
                    break;
                case "DisconnectedXboxClient":
                    args = new UIEventArgs(40);
                    break;
            }
            if (args != null)
            {
                if (!args.hash.ContainsKey("UserID") && !args.hash.ContainsKey("NetID") && !args.hash.ContainsKey("userId"))
                {
                    args.hash["userId"] = data.ContainsKey("member") ? data["member"] : data["userId"];
                    args.hash["netId"] = data["netId"];
                }
                PostMessage(args);
            }
        }

        #endregion

        #region Helpers

        private static bool IsOpen(string userId, string netId)
        {
            INetworkBase net = Data.Networks.GetObjectById(netId);
            IContactBase contact = net == null ? null : net.Contacts.GetObjectById(userId);
            return contact != null && contact.VirtualConn.ConnState == P2PCONN_STATE.P2PCONN_STATE_OPEN;
        }

        private static P2PClientManager P2PClient
        {
            get { return LeafClientApp.P2PManager.P2PClient; }
        }

        private static IData Data
        {
            get { return ((MainForm)LeafClientApp.MainWindow).Data; }
        }

        private static void PostMessage(UIEventArgs args)
        {
            ((MainForm)LeafClientApp.MainWindow).Update(args);
        }

        /// <summary>
        /// No answer from the server, as opposed to an answer that refuses.
        /// </summary>
        private static bool IsConnectionError(Exception e)
        {
            WebException webError = e as WebException;
            return webError != null && webError.Response == null;
        }

        #endregion
    }
}
