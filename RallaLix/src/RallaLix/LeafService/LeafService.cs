/*
 * Exposes the desktop client's login, peer-connection, share-opening, drive-mapping and sync
 * controls as one service object that forwards most requests to the main window and its panel.
 * Work that can block, such as opening a share in the shell or mapping and unmapping a network
 * drive, is queued on pool threads; the caller gets an immediate true and later polls a shared
 * state cache for the outcome. That cache, urlsStore, is keyed by an action prefix ("open:",
 * "map:", "unmap:") plus the prepared share URL, and every read and write locks it. Login, logout
 * and window state changes flow back out through ServiceEvent.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Threading;

using ObdaRa.Utils;
using RallaLix.UI;
using PelnoRex;
using NorvaLor;
using RallaLix.UI.Utils;
using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.UI.Controls;
using RallaLix.Model.Collection;
using RallaLix.Model.utils.Options;

namespace RallaLix.LeafService
{
    /// <summary>
    /// Nearly every member casts LeafClientApp.MainWindow to MainForm and reads its LogInState
    /// first, so most operations only act while that state is LOGGED_IN.
    /// </summary>
    public class LeafService : BaseLeafService
    {
        /// <summary>
        /// Holds the progress of queued shell and drive work, keyed "open:URL", "map:URL" or
        /// "unmap:URL". The pool-thread workers write it, and IsOpened and IsMapped read it. All
        /// access locks this dictionary because those readers and writers run on different threads.
        /// Entries are overwritten and never removed.
        /// </summary>
        private Dictionary<string, OpenState> urlsStore = new Dictionary<string, OpenState>();

        /// <summary>
        /// The main window must already exist and be a MainForm when this runs, otherwise the cast
        /// yields null and subscribing throws. The four handlers forward the window's login and P2P
        /// events to ServiceEvent under fixed names.
        /// </summary>
        public LeafService()
            : base()
        {
            (LeafClientApp.MainWindow as MainForm).OnLoggedIn += new EventHandler(LeafService_OnLoggedIn);
            (LeafClientApp.MainWindow as MainForm).OnLoggedOut += new EventHandler(LeafService_OnLoggedOut);
            (LeafClientApp.MainWindow as MainForm).OnP2PConnected += new EventHandler(LeafService_OnP2PConnected);
            (LeafClientApp.MainWindow as MainForm).OnP2PDisconnected += new EventHandler(LeafService_OnP2PDisconnected);
        }

        #region Overrides of BaseLeafService

        /// <summary>
        /// Interprets a URL-style command string. It returns true for an exit request, the bool
        /// result of LogIn for a start request, the peer list string for a peers request, and false
        /// if no known key is present.
        /// </summary>
        public override object RunCommand(string command)
        {
            // ParseURL turns the query-style command into key/value pairs. The keys compared below
            // come from the model's settings, not from literals here.
            Dictionary<string, string> args = StringUtils.ParseURL(command);

            // The exit key is tested first, so a command carrying both exit and start keys exits
            // and never logs in.
            if (args.ContainsKey(RallaLix.Model.Properties.Settings.Default.ExitLeaf))
            {
                UIEventArgs e = new UIEventArgs((uint)UIEvent.EXIT);
                (LeafClientApp.MainWindow as MainForm).Update(e);

                return true;
            }

            // A start request needs all three keys, start, user name and password. If any one is
            // missing, this branch is skipped and the command can still fall through to the peers
            // check.
            if (args.ContainsKey(RallaLix.Model.Properties.Settings.Default.StartLeaf) && args.ContainsKey(RallaLix.Model.Properties.Settings.Default.UserName) && args.ContainsKey(RallaLix.Model.Properties.Settings.Default.Password))
            {
                return LogIn(args[RallaLix.Model.Properties.Settings.Default.UserName], args[RallaLix.Model.Properties.Settings.Default.Password]);
            }

            if (args.ContainsKey(RallaLix.Model.Properties.Settings.Default.GetPeers))
            {
                return GetPeers();
            }

            return false;
        }

        /// <summary>
        /// Launches the shell on a URL and waits up to the configured explorer start timeout. The
        /// error message produced by StartExplorer is not used; only its success flag decides the
        /// result.
        /// </summary>
        public override bool OpenURLAsync(string url)
        {
            string errMsg = string.Empty;
            url = StringUtils.PrepareURL(url);

            if (!DalvaViaConfiguration.Instance.StartExplorer(url, RallaLix.Properties.Settings.Default.EXPLORER_WAITSTART_TIMEOUT, out errMsg))
            {
                return false;
            }

            return true;
        }

        #endregion
        
        /// <summary>
        /// Returns true as soon as the work item is queued, before anything opens. The caller
        /// learns the outcome by polling IsOpened with the same devIP and path. The userId argument
        /// is not used here.
        /// </summary>
        public override bool OpenAsync(string userId, string devIP, string path)
        {
            try
            {
                // The worker receives one object, so the IP and path travel in a list whose order,
                // IP at index 0 and path at index 1, must match what the worker reads.
                List<string> args = new List<string>();
                args.Add(devIP);
                args.Add(path);

                // QueueUserWorkItem takes a callback with a single object parameter, so this binds
                // to the private OpenURLAsync(object) overload, not the public string overload
                // above.
                ThreadPool.QueueUserWorkItem(OpenURLAsync, args);

                return true;

            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.OpenAsync, Exception: {0}", ex.Message);
                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.OpenAsync, time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Checks if the share was opened in Windows Explorer. The Searching of the share should be
        /// in the cache (urlsStore).
        /// </summary>
        /// <param name="path">share that we check if the opened.</param>
        /// <returns></returns>
        public override OpenState IsOpened(string userId, string devIP, string path)
        {
            try
            {
                lock (this.urlsStore)
                {
                    return this.urlsStore[string.Format("open:{0}", StringUtils.PrepareURL(string.Format("{0}\\{1}", devIP, path)))];
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsOpened, Exception: {0}", ex.Message);
                return OpenState.NOT_OPEN;
            }
            finally
            {
                Configuration.ToConsole("LeafService.IsOpened, time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Reports the progress of a queued map (mapping true) or unmap (mapping false) for a
        /// connected user's share. A cached state wins; otherwise it falls back to scanning the
        /// actual mapped drives.
        /// </summary>
        public override OpenState IsMapped(string userId, string path, bool mapping)
        {
            try
            {
                Configuration.ToConsole("LeafService.IsOpened, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    // The share URL is built from the contact's current IP, so it matches the key
                    // that the map and unmap workers stored only while that IP stays the same. A
                    // null contact throws here, and the catch then yields NOT_OPEN.
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);
                    if (contact.IsConnected)
                    {
                        string url = StringUtils.PrepareURL(string.Format("{0}\\{1}", contact.IP, path));

                        OpenState state;
                        bool stored;
                        // Only the dictionary lookup runs inside the lock, so the possibly slow
                        // drive scan below never holds it.
                        lock (this.urlsStore)
                        {
                            stored = this.urlsStore.TryGetValue(string.Format("{0}:{1}", mapping ? "map" : "unmap", url), out state);
                        }

                        if (stored)
                        {
                            return state;
                        }
                        else
                        {
                            // With no cached entry, the drive scan can only report SUCCESSED or
                            // NOT_OPEN. This is true even when mapping is false, so an uncached
                            // unmap query on a mapped share also reports SUCCESSED.
                            return IsMappedNetworkDrive(url) ? OpenState.SUCCESSED : OpenState.NOT_OPEN;
                        }
                    }
                }

                return OpenState.NOT_OPEN;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsOpened, Exception: {0}", ex.Message);
            }
            finally
            {
                Configuration.ToConsole("LeafService.IsOpened, time - {0}, Out", DateTime.Now.ToString());
            }
            return OpenState.NOT_OPEN;
        }
        
        /// <summary>
        /// Starts a P2P connection to one user if not already connected, and returns true whenever
        /// logged in, whether or not a connect was started. It does not wait for the connection.
        /// </summary>
        public override bool ConnectAsync(string userId)
        {
            try
            {
                Configuration.ToConsole("LeafService.ConnectAsync, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);
                    if (!contact.IsConnected)
                    {
                        ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).P2PConnect(userId);
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.ConnectAsync, Exception: {0}", ex.Message);
                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.ConnectAsync, time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Requests a P2P disconnect from one user if connected. It does not wait for the
        /// disconnect to finish.
        /// </summary>
        public override bool DisconnectAsync(string userId)
        {
            try
            {
                Configuration.ToConsole("LeafService.DisconnectAsync, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);
                    if (contact.IsConnected)
                    {
                        ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).P2PDisconnect(userId);
                    }

                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.DisconnectAsync, Exception: {0}", ex.Message);
                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.DisconnectAsync, time - {0}, Out", DateTime.Now.ToString());
            }
        }
 
        /// <summary>
        /// Yields the contact's IP only while logged in and connected to that contact. Otherwise it
        /// yields an empty string, and a null contact also ends in an empty string through the
        /// catch.
        /// </summary>
        public override string GetIp(string userId)
        {
            try
            {
                Configuration.ToConsole("LeafService.GetIp, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);
                    if (contact.IsConnected)
                    {
                        return contact.IP;
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.GetIp, Exception: {0}", ex.Message);
                return string.Empty;
            }
            finally
            {
                Configuration.ToConsole("LeafService.GetIp, time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Checks if the user wanted to log in is the same user that is currently logged in
        /// at the particular moment.
        /// </summary>
        /// <param name="userId">user Id</param>
        /// <returns></returns>
        public override LogInState IsLoggedIn(string userId)
        {
            try
            {
                if (LeafClientApp.MainWindow != null &&
                   (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN &&
                   DalvaViaConfiguration.Instance.UserSettings.Name == userId)
                {
                    return LogInState.LOGGED_IN;
                }
                else if (LeafClientApp.MainWindow != null && 
                        (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN &&
                        DalvaViaConfiguration.Instance.UserSettings.Name != userId)
                {
                    return LogInState.ANOTHER_LOGGED_IN;
                }
                else
                {
                    return LeafClientApp.MainWindow != null ? (LeafClientApp.MainWindow as MainForm).LogInState : LogInState.LOGGED_OUT;
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsLoggedIn, Exception: {0}", ex.Message);
                return LogInState.LOGGED_OUT;
            }
        }

        /// <summary>
        /// Reports the window's state as is, or INVALID when there is no main window.
        /// </summary>
        public override LogInState IsLoggedIn()
        {
            try
            {
                if (LeafClientApp.MainWindow != null)
                {
                    return (LeafClientApp.MainWindow as MainForm).LogInState;
                }

                return LogInState.INVALID;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsLoggedIn, Exception: {0}", ex.Message);
                return LogInState.INVALID;
            }
        }


        /// <summary>
        /// Has the same body as IsLoggedIn(), returning the window's current state rather than a
        /// logged-out flag.
        /// </summary>
        public virtual LogInState IsLoggedOut()
        {
            try
            {
                if (LeafClientApp.MainWindow != null)
                {
                    return (LeafClientApp.MainWindow as MainForm).LogInState;
                }

                return LogInState.INVALID;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsLoggedIn, Exception: {0}", ex.Message);
                return LogInState.INVALID;
            }
        }

        /// <summary>
        /// "NONE" is the fixed answer when nobody is logged in or the check throws, so callers must
        /// treat that text as no user.
        /// </summary>
        public override string GetLoggedInUser()
        {
            try
            {
                if (LeafClientApp.MainWindow != null &&
                    (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    return DalvaViaConfiguration.Instance.UserSettings.Name;
                }
                else
                {
                    return "NONE";
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.GetLoggedInUser, Exception: {0}", ex.Message);
                return "NONE";
            }
        }

        /// <summary>
        /// Missing user name or password keys become empty strings before the call, rather than
        /// skipping the login.
        /// </summary>
        public override bool LogIn(string url)
        {
            Dictionary<string, string> args = StringUtils.ParseURL(url);

            return LogIn(args.ContainsKey(RallaLix.Model.Properties.Settings.Default.UserName) ? args[RallaLix.Model.Properties.Settings.Default.UserName] : string.Empty,
                         args.ContainsKey(RallaLix.Model.Properties.Settings.Default.Password) ? args[RallaLix.Model.Properties.Settings.Default.Password] : string.Empty);
        }

        /// <summary>
        /// A blocking login. It checks both lockers, sends the login event only from LOGGED_OUT,
        /// checks the login locker again, and then reads the final state. Any state other than
        /// LOGGED_OUT, including LOGGED_IN, returns true at once without using the given
        /// credentials.
        /// </summary>
        public override bool LogIn(string username, string password)
        {
            try
            {
                LeafClientApp.Locker.LogOutLocker.Check();
                LeafClientApp.Locker.LoginLocker.Check();

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_OUT)
                {
                    UIEventArgs args = new UIEventArgs((uint)UIEvent.LOGINOROUT);
                    args.hash["userid"] = username;
                    args.hash["password"] = password;
                    (LeafClientApp.MainWindow as MainForm).Update(args);

                    // The state is read below only after this second check that follows the event,
                    // so the result reflects what the window reached once the login locker was
                    // checked again.
                    LeafClientApp.Locker.LoginLocker.Check();
                }
                else
                {
                    return true;
                }

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.LogIn, Exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A non-blocking login. It sends the event with the remember flag and returns true once
        /// Update returns, without checking the current state or the lockers. A missing main window
        /// throws, and the catch returns false.
        /// </summary>
        public override bool LogInAsync(string username, string password, bool remember)
        {
            try
            {
                UIEventArgs args = new UIEventArgs((uint)UIEvent.LOGINOROUT);
                args.hash["userid"] = username;
                args.hash["password"] = password;
                args.hash["remember"] = remember;
                (LeafClientApp.MainWindow as MainForm).Update(args);

                return true;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.LogInAsync, Exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends the logout event only from LOGGED_IN and returns without waiting. With no catch,
        /// an exception from Update still passes the finally log and reaches the caller.
        /// </summary>
        public override void LogOutAsync()
        {
            try
            {
                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    Configuration.ToConsole("Logout from user.");
                    var e = new UIEventArgs((uint)UIEvent.LOGOUT);
                    (LeafClientApp.MainWindow as MainForm).Update(e);
                }
            }
            finally
            {
                Configuration.ToConsole("LeafService.LogOutAsync, Out, Successed.");
            }
        }

        /// <summary>
        /// Like LogOutAsync, but it also checks that the window is a MainForm and checks the logout
        /// locker after sending the event, so the call returns only after that check. Exceptions
        /// reach the caller.
        /// </summary>
        public override void LogOut()
        {
            try
            {
                if (LeafClientApp.MainWindow != null &&
                    LeafClientApp.MainWindow is MainForm &&
                    (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    Configuration.ToConsole("Logout from user.");
                    var e = new UIEventArgs((uint)UIEvent.LOGOUT);
                    (LeafClientApp.MainWindow as MainForm).Update(e);

                    LeafClientApp.Locker.LogOutLocker.Check();
                }
            }
            finally
            {
                Configuration.ToConsole("LeafService.Logout, Out, Successed.");
            }
        }

        /// <summary>
        /// Maps a user's state to ConnState. It returns NOTLOGGEDIN when the window is not logged
        /// in, UNKNOWN for an unknown user, CONNECTED when the contact says so, and otherwise
        /// consults ReallyP2PConnMap. Any exception gives DISCONNECTED.
        /// </summary>
        public override ConnState IsConnected(string userId)
        {
            Configuration.ToConsole("LeafService.IsConnected, In");

            try
            {
                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);                    
                   
                    if (contact == null)
                    {
                        return ConnState.UNKNOWN;
                    }
                    if (contact.IsConnected)
                    {
                        return ConnState.CONNECTED;
                    }
                    // GetP2PConnState is called separately for each comparison, so the state can
                    // change between the checks.
                    if (ReallyP2PConnMap.GetP2PConnState(userId) == P2PCONN_STATE.CONNECTING)
                    {
                        return ConnState.CONNECTING;
                    }
                    if (ReallyP2PConnMap.GetP2PConnState(userId) == P2PCONN_STATE.NOTCONNECT)
                    {
                        return ConnState.CONNECTING;
                    }
                    if (ReallyP2PConnMap.GetP2PConnState(userId) == P2PCONN_STATE.ONLINE)
                    {
                        return ConnState.CONNECTING;
                    }
                    
                    return ConnState.DISCONNECTED;
                }          
                
                return ConnState.NOTLOGGEDIN;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsP2PConnected, Exception: {0}", ex.Message);
                return ConnState.DISCONNECTED;
            }
            finally
            {
                Configuration.ToConsole("LeafService.IsConnected, Out");
            }
        }

        /// <summary>
        /// Takes the IP out of the share name and asks the panel to verify a connection to it. An
        /// empty IP, no login, or an exception gives false.
        /// </summary>
        public override bool IsP2PConnected(string sharename)
        {
            try
            {
                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    string ip = StringUtils.GetIP(sharename);
                    if (ip != string.Empty && (LeafClientApp.MainWindow as MainForm).Data.VerifyConnection(ip))
                    {
                        return true;
                    }
                }
                
                return false;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.IsP2PConnected, Exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A blocking connect. If the share's IP is already verified, it returns true at once.
        /// Otherwise it asks the panel to connect to all peers, checks the P2P locker, and verifies
        /// again. An empty IP always ends in false, even after connecting.
        /// </summary>
        public override bool Connect(string sharename)
        {
            try
            {
                Configuration.ToConsole("LeafService.P2PConnect, Time - {0}, In", DateTime.Now.ToString());

                LeafClientApp.Locker.LogOutLocker.Check();
                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    string ip = StringUtils.GetIP(sharename);
                    if (ip != string.Empty && (LeafClientApp.MainWindow as MainForm).Data.VerifyConnection(ip))
                    {
                        return true;
                    }

                    ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).P2PConnectToAll();

                    LeafClientApp.Locker.P2PLocker.Check();
                    return ip != string.Empty && (LeafClientApp.MainWindow as MainForm).Data.VerifyConnection(ip);                 
                }

                return false;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.P2PConnect, Exception: {0}", ex.Message);
                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.P2PConnect, Time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Acts on every network whose owner equals userId, calling the panel's P2PConnect with
        /// both flags false for each. It returns true when logged in even if no network matched.
        /// With no catch, exceptions reach the caller after the finally log.
        /// </summary>
        public override bool Disconnect(string userId)
        {
            try
            {
                LeafClientApp.Locker.LoginLocker.Check();
                LeafClientApp.Locker.LogOutLocker.Check();

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {

                    Configuration.ToConsole("p2p disconnection from owner of network - {0}.", userId);

                    foreach (INetwork network in (LeafClientApp.MainWindow as MainForm).Data.Networks)
                    {
                        if (network.NetworkOwner == userId)
                        {
                            ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).P2PConnect(network, false, false);
                        }
                    }

                    return true;
                }

                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.P2PDisconnect, Out, Successed.");
            }
        }

        /// <summary>
        /// Asks the main window to show its options by sending the OPTIONS event. Nothing happens
        /// when there is no window.
        /// </summary>
        public override void ShowOptions()
        {
            if (LeafClientApp.MainWindow != null)
            {
                (LeafClientApp.MainWindow as MainForm).Update(new UIEventArgs((uint)UIEvent.OPTIONS));
            }
        }

        #region COM functions

        public override string GetActiveApp { get { return Resources.APP_NAME; } }

        /// <summary>
        /// Queues a drive mapping for a connected user's share and returns true at once. Progress
        /// is read back through IsMapped with mapping true.
        /// </summary>
        public override bool MapNetworkDriveAsync(string userId, string path, string username, string password)
        {
            try
            {
                Configuration.ToConsole("LeafService.MapNetworkDrive, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);
                    if (contact.IsConnected)
                    {
                        // The order IP, path, user name, password must match the indexes read by
                        // MapNetworkDriveAsync(object). The IP is the contact's, not one supplied
                        // by the caller.
                        List<string> args = new List<string>();
                        args.Add(contact.IP);
                        args.Add(path);
                        args.Add(username);
                        args.Add(password);

                        ThreadPool.QueueUserWorkItem(MapNetworkDriveAsync, args);

                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.MapNetworkDrive, Exception: {0}", ex.Message);
                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.MapNetworkDrive, time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Queues removal of the drive mapped to a connected user's share and returns true at once.
        /// Progress is read back through IsMapped with mapping false.
        /// </summary>
        public override bool UnmapNetworkDriveAsync(string userId, string path)
        {
            try
            {
                Configuration.ToConsole("LeafService.UnMapNetworkDrive, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    var contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUser(userId);
                    if (contact.IsConnected)
                    {
                        List<string> args = new List<string>();
                        args.Add(contact.IP);
                        args.Add(path);

                        ThreadPool.QueueUserWorkItem(UnmapNetworkDriveAsync, args);

                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.UnMapNetworkDrive, Exception: {0}", ex.Message);
                return false;
            }
            finally
            {
                Configuration.ToConsole("LeafService.UnMapNetworkDrive, time - {0}, Out", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Lists connected disk shares as a bracketed list of object literals with unquoted keys
        /// devIp, devId, remotePath and localPath. A share whose IP matches no user gets an empty
        /// devId. With no drives, or on an exception, the result is "[]".
        /// </summary>
        public override string GetNetworkDrives()
        {
            try
            {
                StringBuilder sbjs = new StringBuilder();

                using (NetworkDrive netDrive = new NetworkDrive())
                {
                    foreach (NETRESOURCE drive in netDrive.GetNetworkDrives(
                        ResourceScope.RESOURCE_CONNECTED,
                        ResourceType.RESOURCETYPE_DISK,
                        (ResourceUsage.RESOURCEUSAGE_CONNECTABLE | ResourceUsage.RESOURCEUSAGE_CONTAINER | ResourceUsage.RESOURCEUSAGE_ATTACHED),
                        ResourceDisplayType.RESOURCEDISPLAYTYPE_SHARE))
                    {  
                        string ip = StringUtils.GetIP(drive.lpRemoteName);
                        IContactBase contact = ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).GetUserByIp(ip);

                        sbjs.Append("{");
                        sbjs.Append("devIp:");
                        sbjs.Append("\"" + ip + "\"");
                        sbjs.Append(",");
                        sbjs.Append("devId:");
                        sbjs.Append("\"" + (contact != null ? contact.UserID : string.Empty) + "\"");
                        sbjs.Append(",");
                        sbjs.Append("remotePath:");
                        sbjs.Append("\"" + drive.lpRemoteName + "\"");
                        sbjs.Append(",");
                        sbjs.Append("localPath:");
                        sbjs.Append("\"" + drive.lpLocalName + "\"");
                        sbjs.Append("}");
                        sbjs.Append(",");

                    }

                    // Each record is followed by a comma, so the last comma is cut here. For two
                    // drives, "{...},{...}," becomes "{...},{...}". With no drives the builder
                    // stays empty and the length is left at 0.
                    sbjs.Length = sbjs.Length > 0 ? sbjs.Length - 1 : sbjs.Length;
                }

                return string.Format("[{0}]", sbjs.ToString());
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.GetNetworkDrives, Exception: {0}", ex.Message);
            }
            finally
            {
                Configuration.ToConsole("LeafService.GetNetworkDrives, time - {0}, Out", DateTime.Now.ToString());
            }

            return string.Format("[{0}]", string.Empty);
        }

        /// <summary>
        /// Lists peer devices across all networks in the same bracketed object-literal form with
        /// devIp, devId and devName. When not logged in, or on an exception, the result is "[]".
        /// </summary>
        public override string GetDevices()
        {
            try
            {
                Configuration.ToConsole("LeafService.GetDevices, time - {0}, In", DateTime.Now.ToString());

                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    StringBuilder sbjs = new StringBuilder();

                    foreach (INetworkBase network in ((LeafClientApp.MainWindow as MainForm).Data as MainPanel).Networks)
                    {
                        foreach (MemberNode contact in network.Contacts)
                        {
                            // Keeps contacts with Status 1 and InviteStatus not 1, dropping the
                            // DEFAULTID.DefMember entry and the logged-in user. The user
                            // comparison lowercases both sides, unlike the exact match in
                            // IsLoggedIn. A contact present in two networks is listed twice.
                            if (contact.Status == 1 &&
                                contact.InviteStatus != 1 &&
                                contact.UserID != DEFAULTID.DefMember &&
                                contact.UserID.ToLower() != DalvaViaConfiguration.Instance.UserSettings.Name.ToLower())
                            {

                                sbjs.Append("{");
                                sbjs.Append("devIp:");
                                sbjs.Append("\"" + contact.IP + "\"");
                                sbjs.Append(",");
                                sbjs.Append("devId:");
                                sbjs.Append("\"" + contact.UserID + "\"");
                                sbjs.Append(",");
                                sbjs.Append("devName:");
                                // Only the friendly name is escaped, since it is the one value
                                // here that may carry quotes or markup characters.
                                sbjs.Append("\"" + EscapeJsString(contact.GetFriendlyName()) + "\"");
                                sbjs.Append("}");
                                sbjs.Append(",");
                            }

                        }
                    }

                    sbjs.Length = sbjs.Length > 0 ? sbjs.Length - 1 : sbjs.Length;

                    return string.Format("[{0}]", sbjs.ToString());
                }
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.GetDevices, Exception: {0}", ex.Message);
            }
            finally
            {
                Configuration.ToConsole("LeafService.GetDevices, time - {0}, Out", DateTime.Now.ToString());
            }

            return string.Format("[{0}]", string.Empty);
        }
        
        /// <summary>
        /// Returns the stored user name and password from the user settings, in that order.
        /// </summary>
        public override string[] GetCredentials()
        {
            return new string[] { DalvaViaConfiguration.Instance.UserSettings.Name, DalvaViaConfiguration.Instance.UserSettings.Password };
        }

        /// <summary>
        /// The four sync controls forward to the main window's ReadyDrop methods. Each returns true
        /// once the call returns, and false if it throws, for example when there is no main window.
        /// </summary>
        public override bool StartRSync(string devId, string devIP, string share, string local, string cmd)
        {
            try
            {
                (LeafClientApp.MainWindow as MainForm).StartReadyDrop(devId, devIP, share, local, cmd);

                return true;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.StartRSync, Exception: {0}", ex.Message);
                return false;
            }
        }

        public override bool StopRSync(string devId, string devIP, string share)
        {
            try
            {
                (LeafClientApp.MainWindow as MainForm).StopReadyDrop(devId, devIP, share);

                return true;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.StopRSync, Exception: {0}", ex.Message);
                return false;
            }
        }

        public override bool SuspendRSync(string devId, string devIP, string share)
        {
            try
            {
                (LeafClientApp.MainWindow as MainForm).SuspendReadyDrop(devId, devIP, share);

                return true;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.SuspendRSync, Exception: {0}", ex.Message);
                return false;
            }
        }

        public override bool ResumeRSync(string devId, string devIP, string share)
        {
            try
            {
                (LeafClientApp.MainWindow as MainForm).ResumeReadyDrop(devId, devIP, share);

                return true;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.ResumeRSync, Exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the window's status text unchanged. An empty status becomes the quoted literal
        /// "pending", and an exception becomes "failed", so the caller always receives a quoted
        /// string or the window's own text. A null status throws on Length and so also gives
        /// "failed".
        /// </summary>
        public override string GetRSyncStatus(string devId, string devIP, string share)
        {
            try
            {
                string json = (LeafClientApp.MainWindow as MainForm).GetReadyDropStatus(devId, devIP, share);
                if (json.Length == 0)
                {
                    return "\"pending\"";
                }

                return json;
            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.GetRSyncStatus, Exception: {0}", ex.Message);
                return "\"failed\"";
            }
        }

        /// <summary>
        /// Sends the same EXIT event that RunCommand uses for an exit request.
        /// </summary>
        public void CloseClient()
        {
            (LeafClientApp.MainWindow as MainForm).Update(new UIEventArgs((uint)UIEvent.EXIT));
        }

       
        /// <summary>
        /// The options singleton is cast to BaseOptions for its JSON round trip. SetOptions applies
        /// text in the same form that GetOptions produces.
        /// </summary>
        public string GetOptions()
        {
            return (Options.Instance as BaseOptions).ToJSON();
        }

        public void SetOptions(string json)
        {
            (Options.Instance as BaseOptions).FromJSON(json);
        }

        /// <summary>
        /// Reads readiness through IsMainFormReady, so a missing window reports false instead of
        /// throwing.
        /// </summary>
        public override bool IsReady
        {
            get
            {
                return IsMainFormReady();
            }
        }

        public string GetPeers()
        {
            try
            {
                Configuration.ToConsole("Start of GetPeers - {0}", DateTime.Now.ToString());

                LeafClientApp.Locker.LogOutLocker.Check();
                
                if (LeafClientApp.MainWindow != null && (LeafClientApp.MainWindow as MainForm).LogInState == LogInState.LOGGED_IN)
                {
                    StringBuilder sb = new StringBuilder();
                    LeafClientApp.Locker.P2PLocker.Check();
                    
                    foreach (INetworkBase network in (LeafClientApp.MainWindow as MainForm).Data.Networks)
                    {
                        foreach (IContactBase member in network.Contacts)
                        {
                            if (member.IsConnected)
                            {
                                sb.Append(member.GetFriendlyName());
                                sb.Append("&");
                                sb.Append(member.IP);
                                sb.Append(",");
                            }
                        }
                    }

                    // The trailing comma after the last pair is removed. An empty builder is left
                    // as is and yields "".
                    if (sb.Length > 1)
                    {
                        sb.Length -= 1;
                    }

                    return sb.ToString();
                }
                else
                {
                    return string.Empty;
                }

            }
            catch (Exception ex)
            {
                Configuration.ToConsole("LeafService.GetPeers, Exception: {0}", ex.Message);
                return string.Empty;
            }
            finally
            {
                Configuration.ToConsole("Stop of GetPeers - {0}", DateTime.Now.ToString());
            }
        }

        #endregion

        private static string EscapeJsString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '"' || c == '\\' || c == '\'' || c == '<' || c == '>' || c == '&' || c < 0x20 || c == '\u2028' || c == '\u2029')
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Any exception, including the null reference when there is no MainForm, is reported as
        /// not ready.
        /// </summary>
        private bool IsMainFormReady()
        {
            try
            {
                return (LeafClientApp.MainWindow as MainForm).IsReady;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// OpenURLAsync() works asynchronously - it runs on a pool thread, which makes requests
        /// to Explorer.
        /// </summary>
        /// <param name="parameters">Device IP and share path</param>
        private void OpenURLAsync(object parameters)
        {
            // The list comes from OpenAsync in the order IP, path. The URL is rebuilt the same way
            // IsOpened builds its key, so both sides agree on the "open:" entry.
            string devIP    = ((List<string>)parameters)[0];
            string path     = ((List<string>)parameters)[1];
            string url      = StringUtils.PrepareURL(string.Format("{0}\\{1}", devIP, path));

            if (!StringUtils.IsEmpty(url))
            {
                // OPENING is stored before the shell call, so a caller polling IsOpened sees the
                // work as in progress rather than NOT_OPEN while the call runs.
                lock (urlsStore) { urlsStore[string.Format("open:{0}", url)] = OpenState.OPENING; }

                // If the full share path cannot be opened, the device's root is tried instead.
                // Success of that fallback still marks the full share URL as SUCCESSED.
                if (!Win32API.SHOpenFolderAndSelectItems(url, 0))
                {
                    devIP = StringUtils.PrepareURL(devIP);

                    if (!Win32API.SHOpenFolderAndSelectItems(devIP, 0))
                    {
                        lock (urlsStore) { urlsStore[string.Format("open:{0}", url)] = OpenState.NOT_OPEN; }
                    }
                    else
                    {
                        lock (urlsStore) { urlsStore[string.Format("open:{0}", url)] = OpenState.SUCCESSED; }
                    }
                }
                else
                {
                    lock (urlsStore) { urlsStore[string.Format("open:{0}", url)] = OpenState.SUCCESSED; }
                }
            }
            else
            {
                // An empty prepared URL is recorded as NOT_OPEN under "open:" followed by that
                // empty URL, without calling the shell.
                lock (urlsStore) { urlsStore[string.Format("open:{0}", url)] = OpenState.NOT_OPEN; }
            }
        }

        /// <summary>
        /// Runs on a pool thread for MapNetworkDriveAsync. It records OPENING, maps the share to
        /// the drive letter returned by GetAvailableDrive, and records SUCCESSED, or NOT_OPEN if
        /// anything throws.
        /// </summary>
        private void MapNetworkDriveAsync(object parameters)
        {
            string devIP        = ((List<string>)parameters)[0];
            string path         = ((List<string>)parameters)[1];
            string url          = StringUtils.PrepareURL(string.Format("{0}\\{1}", devIP, path));
            // OPENING is set before reading the credentials, so even a list too short to hold them
            // ends in NOT_OPEN through the catch rather than leaving no entry.
            lock (this.urlsStore) { this.urlsStore[string.Format("map:{0}", url)] = OpenState.OPENING; }
            string username     = string.Empty;
            string password     = string.Empty;

            try
            {
                username = ((List<string>)parameters)[2];
                password = ((List<string>)parameters)[3];

                using(NetworkDrive netDrive = new NetworkDrive())
                {
                    netDrive.Force = true;
                    netDrive.Persistent = true;
                    netDrive.PromptForCredentials = false;
                    netDrive.SaveCredentials = false;

                    netDrive.LocalDrive = netDrive.GetAvailableDrive();
                    netDrive.ShareName = url;

                    // The credentials choose the MapDrive overload. With both empty, the first
                    // overload is used. With only the user name empty, the password-only overload
                    // is used. Otherwise both are passed.
                    if (password == string.Empty && username == string.Empty)
                    {
                        netDrive.MapDrive();
                    }
                    else if (username == string.Empty)
                    {
                        netDrive.MapDrive(password);
                    }
                    else
                    {
                        netDrive.MapDrive(username, password);
                    }                   
                }
            }
            catch
            {
                lock (this.urlsStore) { this.urlsStore[string.Format("map:{0}", url)] = OpenState.NOT_OPEN; }
                return;
            }
            
            lock (this.urlsStore) { this.urlsStore[string.Format("map:{0}", url)] = OpenState.SUCCESSED; }

        }

        /// <summary>
        /// Runs on a pool thread for UnmapNetworkDriveAsync. It finds the local drive whose remote
        /// path equals the share URL, unmaps it, and records the outcome under "unmap:".
        /// </summary>
        private void UnmapNetworkDriveAsync(object parameters)
        {
            string devIP        = ((List<string>)parameters)[0];
            string path         = ((List<string>)parameters)[1];
            string url          = StringUtils.PrepareURL(string.Format("{0}\\{1}", devIP, path));
            lock (this.urlsStore) { this.urlsStore[string.Format("unmap:{0}", url)] = OpenState.OPENING; }

            try
            {
                using (NetworkDrive netDrive = new NetworkDrive())
                {
                    string localdrive = string.Empty;
                    // Every drive is checked without stopping at a match, so if two letters point
                    // at the same share, the last one found is unmapped. With no match, localdrive
                    // stays empty.
                    foreach (DriveInfo drive in netDrive.GetDrives())
                    {
                        if (netDrive.GetPath(drive) == url)
                        {
                            localdrive = drive.Name;
                        }
                    }

                    netDrive.Force = true;                 
                    netDrive.LocalDrive = localdrive;
                    

                    netDrive.UnMapDrive();
                }
            }
            catch
            {
                lock (this.urlsStore) { this.urlsStore[string.Format("unmap:{0}", url)] = OpenState.NOT_OPEN; }
                return;
            }
            
            // Both entries are written under one lock, so a reader never sees the unmap marked
            // SUCCESSED while the map entry still shows a live mapping. A later IsMapped with
            // mapping true then returns NOT_OPEN.
            lock (this.urlsStore)
            {
                this.urlsStore[string.Format("map:{0}", url)] = OpenState.NOT_OPEN;
                this.urlsStore[string.Format("unmap:{0}", url)] = OpenState.SUCCESSED;
            }
        }

        /// <summary>
        /// Checks the actual mapped drives for one whose remote path equals the URL exactly. Any
        /// failure while listing the drives counts as not mapped.
        /// </summary>
        private bool IsMappedNetworkDrive(string url)
        {
            try
            {
                using (NetworkDrive netDrive = new NetworkDrive())
                {
                    foreach (DriveInfo drive in netDrive.GetDrives())
                    {
                        if (netDrive.GetPath(drive) == url)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        #region Events listeners
        
        /// <summary>
        /// The four listeners pass fixed event names, "OnLogOut", "OnLogIn", "OnDisconnect" and
        /// "OnConnect", with this service as the source, to ServiceEvent.
        /// </summary>
        private void LeafService_OnLoggedOut(object sender, EventArgs e)
        {
            ServiceEvent("OnLogOut", this);
        }

        private void LeafService_OnLoggedIn(object sender, EventArgs e)
        {
            ServiceEvent("OnLogIn", this);
        }

        private void LeafService_OnP2PDisconnected(object sender, EventArgs e)
        {
            ServiceEvent("OnDisconnect", this);
        }

        private void LeafService_OnP2PConnected(object sender, EventArgs e)
        {
            ServiceEvent("OnConnect", this);
        }
        #endregion
    }
}
