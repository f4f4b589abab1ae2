/*
 * Runs the application's hidden tray-resident window. The form itself is transparent, minimized
 * and placed off-screen, so a NotifyIcon, its context menu and a notification manager carry all
 * user interaction. Login and logout are handed to a MessagesMap worker, guarded by syncobject and
 * by shared lockers. Results come back as UIEventArgs through Update, which marshals them onto the
 * UI thread; there UIUpdate passes each message to the main panel and then switches icons, menu
 * text and display mode. External processes are started per user and share under a string hash,
 * and that hash plus this window's handle let commands, status queries and WM_COPYDATA replies
 * reach the right process. InitializeApplication must run before the form loads, because the Load
 * handler logs in through the managers it creates.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Security.Permissions;

using RallaLix.UI.Controls;
using RallaLix.UI.Utils;
using RallaLix.UI.Helpers;
using RallaLix.Properties;
using RallaLix.Model;
using RallaLix.Model.utils;
using ObdaRa.Utils;
using RallaLix.Model.utils.UI;
using NorvaLor;

using p2pclient;
using Leaf.Controls.Drawing;
using Leaf.Controls.Utils;
using Leaf.WPFControls.Utils;
using client.ui;
using Leaf.WPFControls;

namespace RallaLix.UI {
	public class MainForm : Form, Leaf.Controls.IComponents {

        #region Declarations

        /// <summary>
        /// SetNotifyIconText cuts longer text to this many characters and appends "...". The result
        /// is at most 63 characters, which stays within the limit that NotifyIcon.Text enforces.
        /// </summary>
        private const int notifyIconTextLenght = 60;

        /// <summary>
        /// Win32 message ids that WndProc intercepts before or after the default handling.
        /// </summary>
        private const int WM_CLOSE = 0x0010;
        private const int WM_QUERYENDSESSION = 0x0011;
        private const int WM_ENDSESSION = 0x0016;
        private const int WM_COPYDATA = 0x004A;
        private const int WM_POWERBROADCAST = 0x0218;
        /// <summary>
        /// This is the wParam of WM_POWERBROADCAST for a plain power-status change. PrePowerLose
        /// ignores this value and reacts to every other power event.
        /// </summary>
        private const int PBT_APMPOWERSTATUSCHANGE = 0x000A;


		/// <summary>
		/// Container created in InitializeComponent that owns the notify icon and the context menu.
		/// It is disposed only when Dispose runs with disposing set.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusBar statusBar;
		private MainPanel pnlMain;
		/// <summary>
		/// Lock taken by both LogIn and PreLogOut, so a login start and a logout start never
		/// interleave.
		/// </summary>
		protected object syncobject = new object();

		#region Fields
		private System.Windows.Forms.Panel pnlLogin;
		private System.Windows.Forms.ContextMenuStrip contMenu;
		private System.Windows.Forms.ToolStripMenuItem miCon_AutoRunApp;
		private System.Windows.Forms.ToolStripMenuItem miCon_LogInOut;
		private System.Windows.Forms.ToolStripMenuItem miCon_ViewFolders;
        private System.Windows.Forms.ToolStripMenuItem miCon_ViewDevices;
		private System.Windows.Forms.ToolStripMenuItem miCon_Properties;
		private System.Windows.Forms.ToolStripMenuItem miCon_Exit;
		private System.Windows.Forms.ToolStripMenuItem miCon_EditProfile;
		private System.Windows.Forms.ToolStripMenuItem miCon_About;
		private System.Windows.Forms.ToolStripSeparator miCon_Separator0;
		private System.Windows.Forms.ToolStripSeparator miCon_Separator1;
		private System.Windows.Forms.ToolStripSeparator miCon_Separator2;
        private System.Windows.Forms.ToolStripMenuItem miCon_OpenFolder;
        private System.Windows.Forms.ToolStripMenuItem miCon_OpenReadyDROP;
        private System.Windows.Forms.ToolStripMenuItem miCon_DalvaViaAdmin;
        private System.Windows.Forms.ToolStripMenuItem miCon_LeaveDevice;
		/// <summary>
		/// Icon table indexed by IconState. Its pair state marks the error condition that
		/// notifyIcon_MouseClick checks.
		/// </summary>
		protected SysTrayIconContainer stiContainer;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		#endregion

        #region events

        /// <summary>
        /// Raised after login success, login error, network error and logout alike, so subscribers
        /// must read LogInState to learn the outcome.
        /// </summary>
        public event EventHandler OnLoggedIn;
		public event EventHandler OnLoggedOut;
        /// <summary>
        /// Raised from UIUpdate on the UI thread when the worker reports a P2P connect or
        /// disconnect.
        /// </summary>
        public event EventHandler OnP2PConnected;
        public event EventHandler OnP2PDisconnected;

        #endregion

		#endregion

        #region  UI Delegate

        /// <summary>
        /// Signature that Update hands to Control.Invoke, so worker-thread messages are run by
        /// UIUpdate on the UI thread.
        /// </summary>
        protected delegate object UIUpdateDelegate(UIEventArgs args);
        #endregion

        #region \MainFormImpl

        /// <summary>
        /// Remembers whether a standby logout already happened and when the last power change was
        /// handled. PrePowerLose uses both for its 10-second debounce.
        /// </summary>
        protected PowerManager pmanager = new PowerManager();
        /// <summary>
        /// Worker that performs login and logout. Its IsAlive flag decides whether LogIn may start
        /// and whether PreLogOut has anything to stop. It is null until InitializeApplication runs.
        /// </summary>
        protected MessagesMap mainThreadManager;
		protected LogInManager loginManager;
		protected UIUpdateDelegate UIUpdater;
        /// <summary>
        /// Set true in the Load handler and false in PreCloseForm; exposed through IsReady.
        /// </summary>
        protected bool isReady = false;

        protected Leaf.Controls.SystemTrayNotificationManager notifyManager;
        /// <summary>
        /// Last mode passed to ToggleDisplay.
        /// </summary>
        protected DISPLAY_MODE displayMode = DISPLAY_MODE.Undefined;

		#endregion

		#region Public Interface

		/// <summary>
		/// Icons are built before InitializeComponent because InitializeComponent calls SetIcon,
		/// which indexes stiContainer. The balloon is set up afterwards because it needs the
		/// notifyIcon created there.
		/// </summary>
		public MainForm() {
            UIUpdater = new UIUpdateDelegate(UIUpdate);

            // Raises the priority of the thread constructing the form, which is the thread that
            // later runs its message loop.
            System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.AboveNormal;

            this.InitializeIcons();
			this.InitializeComponent();
            this.InitializeBalloon();
        }

		/// <summary>
		/// Finalizer passes false, so managed members are not touched on the finalizer thread.
		/// </summary>
		~MainForm() {
			Dispose(false);
		}

		/// <summary>
		/// Detaches this form's handlers from the Options singleton and the shared lockers, so they
		/// no longer call into a disposed form. It then removes the tray icon and deletes the
		/// remote folders.
		/// </summary>
		protected override void Dispose(bool disposing) {
            Options.Instance.PropertyChanged -= OptionsPropertyChanged;

            // The locker and each of its two parts are checked for null before detaching, because
            // disposal can happen before they exist.
            if (LeafClientApp.Locker != null) {
                if (LeafClientApp.Locker.LoginLocker != null) {
                    LeafClientApp.Locker.LoginLocker.OnStart -= LoginLocker_OnStart;
                    LeafClientApp.Locker.LoginLocker.OnTick -= P2PLocker_OnTick;
                    LeafClientApp.Locker.LoginLocker.OnStop -= P2PLocker_OnStop;
                }

                if (LeafClientApp.Locker.P2PLocker != null) {
                    LeafClientApp.Locker.P2PLocker.OnStart -= P2PLocker_OnStart;
                    LeafClientApp.Locker.P2PLocker.OnStop -= P2PLocker_OnStop;
                    LeafClientApp.Locker.P2PLocker.OnTick -= P2PLocker_OnTick;
                }
            }            
            

			stiContainer.Dispose();
			if (notifyIcon != null) {
				// A context menu is attached only by InitializeApplication, so the remote folders
				// are deleted only if the application was initialized.
				if (notifyIcon.ContextMenuStrip != null) {
					ClearRemoteFolders();
				}

                if (notifyIcon.Icon != null) {
                    notifyIcon.Icon.Dispose();
                }

				notifyIcon.Dispose();
			}
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The do/while(false) lets each handled case break out. Power broadcasts, session-end
		/// messages and successfully parsed WM_COPYDATA messages therefore never reach
		/// base.WndProc.
		/// </summary>
		protected override void WndProc(ref Message m) {
            do {
                if (WM_POWERBROADCAST == m.Msg) {
                    PrePowerLose(m.WParam);
                    break;
                }
                
                // Both session-end messages exit immediately so logout runs before Windows ends
                // the session; the query is answered TRUE, so Windows may end it.
                if (WM_QUERYENDSESSION == m.Msg || WM_ENDSESSION == m.Msg) {
                    Exit();
                    m.Result = new IntPtr(WM_QUERYENDSESSION == m.Msg ? 1 : 0);
                    break;
                }

                // Text copied in from another process is stored in the configuration under the
                // sender's dwData key. GetReadyDropStatus reads it back with GetHashedProcessEvent
                // using the same hash. If parsing throws, the break is skipped and the message
                // falls through to base.WndProc.
                if (WM_COPYDATA == m.Msg) {
                    try {
                        var data = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                        // One byte less than cbData is decoded as UTF-16. For example, cbData 11
                        // copies 10 bytes, which become 5 characters.
                        byte[] bytes = new byte[data.cbData - 1];
                        Marshal.Copy(data.lpData, bytes, 0, data.cbData - 1);
                        ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).SetHashedProcessEvent(data.dwData.ToInt32(), Encoding.Unicode.GetString(bytes));
                        break;
                    } catch { }
                }
                
                base.WndProc(ref m);

                // Default close handling runs first; PreCloseForm then disposes the login manager
                // and ends the message loop.
                if (WM_CLOSE == m.Msg) {
                    PreCloseForm();
                }
            } while (false);
		}

        /// <summary>
        /// Overridden with an empty body and without calling the base, so the KeyPress event is
        /// never raised for this form.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e) {
        }

		#region Windows Form Designer generated code

		///<summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.pnlLogin = new System.Windows.Forms.Panel();
            this.contMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miCon_AutoRunApp = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_LogInOut = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_ViewFolders = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_ViewDevices = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_Properties = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_About = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_Separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miCon_Separator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miCon_Separator0 = new System.Windows.Forms.ToolStripSeparator();
            this.miCon_OpenFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_OpenReadyDROP = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_DalvaViaAdmin = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_LeaveDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_EditProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.miCon_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlMain = new RallaLix.UI.Controls.MainPanel();
            this.pnlLogin.SuspendLayout();
            this.contMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusBar.Location = new System.Drawing.Point(0, 374);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(309, 19);
            this.statusBar.TabIndex = 2;
            // 
            // notifyIcon
            // 
            this.SetNotifyIconText(string.Format("{0} (Initializing...)", Configuration.AppDescription));
            this.notifyIcon.Visible = true;
            this.notifyIcon.Icon = this.SetIcon(IconState.Unlogged);
            // 
            // pnlLogin
            // 
            this.pnlLogin.Controls.Add(this.statusBar);
            this.pnlLogin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLogin.Location = new System.Drawing.Point(0, 0);
            this.pnlLogin.Name = "pnlLogin";
            this.pnlLogin.Size = new System.Drawing.Size(309, 393);
            this.pnlLogin.TabIndex = 7;
            // 
            // contMenu
            // 
            this.contMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCon_AutoRunApp,
            this.miCon_LogInOut,
            this.miCon_ViewFolders,
            this.miCon_ViewDevices,
            this.miCon_EditProfile,
            this.miCon_Separator0,
            this.miCon_OpenFolder,
            this.miCon_OpenReadyDROP,
            this.miCon_DalvaViaAdmin,
            this.miCon_LeaveDevice,
            this.miCon_Separator1,
            this.miCon_Properties,
            this.miCon_About,
            this.miCon_Separator2,
            this.miCon_Exit});
            // 
            // miCon_AutoRunApp
            // 
            this.miCon_AutoRunApp.Text = Settings.Default.AUTORUN_MENU;
            this.miCon_AutoRunApp.Checked = false;
            this.miCon_AutoRunApp.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_LogInOut
            // 
            this.miCon_LogInOut.Enabled = true;
            this.miCon_LogInOut.Text = Settings.Default.LOGIN_MENU;
            this.miCon_LogInOut.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_ViewFolders
            // 
            this.miCon_ViewFolders.Enabled = false;
            this.miCon_ViewFolders.Text = NorvaLor.Resources.MMENU_NAME_CONNECT;
            this.miCon_ViewFolders.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_ViewDevices
            // 
            this.miCon_ViewDevices.Enabled = true;
            this.miCon_ViewDevices.Text = NorvaLor.Resources.MMENU_SHOW_DEVICES;
            this.miCon_ViewDevices.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_EditProfile
            // 
            this.miCon_EditProfile.Text = Settings.Default.VIEW_PROFILE_MENU;
            this.miCon_EditProfile.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_Separator0
            // 
            this.miCon_Separator0.Text = "-";
            // 
            // miCon_OpenFolder
            // 
            this.miCon_OpenFolder.Text = NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_OPEN_FLDR;
            this.miCon_OpenFolder.Image = NorvaLor.Resources.Open_Folder;
            this.miCon_OpenFolder.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_OpenReadyDROP
            // 
            this.miCon_OpenReadyDROP.Text = NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_OPEN_RD;
            this.miCon_OpenReadyDROP.Image = NorvaLor.Resources.ReadyDrop;
            this.miCon_OpenReadyDROP.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_DalvaViaAdmin
            // 
            this.miCon_DalvaViaAdmin.Text = NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_CALL_ADMIN_PAGE;
            this.miCon_DalvaViaAdmin.Image = NorvaLor.Resources.WebAdmin;
            this.miCon_DalvaViaAdmin.Click += new EventHandler(this.MenuItemClick);

            this.miCon_LeaveDevice.Text = NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_LEAVE_NT;
            this.miCon_LeaveDevice.Image = NorvaLor.Resources.Leave_Network;
            this.miCon_LeaveDevice.Click += new EventHandler(this.MenuItemClick);

            // 
            // miCon_Separator1
            // 
            this.miCon_Separator1.Text = "-";
            // 
            // miCon_Properties
            // 
            this.miCon_Properties.Enabled = true;
            this.miCon_Properties.Text = Settings.Default.PROPERTIES_MENU;
            this.miCon_Properties.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_About
            // 
            this.miCon_About.Text = Settings.Default.ABOUT_MENU;
            this.miCon_About.Click += new EventHandler(this.MenuItemClick);
            // 
            // miCon_Separator2
            // 
            this.miCon_Separator2.Text = "-";
            // 
            // miCon_Exit
            // 
            this.miCon_Exit.Text = Settings.Default.EXIT_MENU;
            this.miCon_Exit.Click += new EventHandler(this.MenuItemClick);
            // 
            // pnlMain
            // 
            this.pnlMain.Owner = this;
            // 
            // MainForm
            // 
            this.TopLevel = true;
            this.TopMost = true;
            this.KeyPreview = true;
            this.Controls.Add(this.pnlLogin);
            this.Name = Configuration.AppDescription;
            this.Text = Configuration.AppDescription;
            this.ShowInTaskbar = false;
            this.Opacity = 0D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Size = new System.Drawing.Size(50, 50);
            this.Location = new System.Drawing.Point(-Size.Width - 10, -Size.Height - 10);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.pnlLogin.ResumeLayout(false);
            this.contMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// The container gets Error + 1 slots, so every IconState up to Error can be used directly
        /// as an index. The unlogged and progress icons are both resized with the unlogged size
        /// setting.
        /// </summary>
        private void InitializeIcons() {
			stiContainer = new SysTrayIconContainer((int)IconState.Error + 1);
            stiContainer.AddIcon(Leaf.Controls.Drawing.Tools.GetIconNewSize(NorvaLor.Resources.unlogged, RallaLix.Model.Properties.Settings.Default.UNLOGGEDIN_ICON_16), (int)IconState.Unlogged);
            stiContainer.AddIcon(Leaf.Controls.Drawing.Tools.GetIconNewSize(NorvaLor.Resources.progress, RallaLix.Model.Properties.Settings.Default.UNLOGGEDIN_ICON_16), (int)IconState.Progress);
            stiContainer.AddIcon(Leaf.Controls.Drawing.Tools.GetIconNewSize(NorvaLor.Resources.logged, RallaLix.Model.Properties.Settings.Default.LOGGEDIN_ICON_16), (int)IconState.LogedIn);
            stiContainer.AddIcon(Leaf.Controls.Drawing.Tools.GetIconNewSize(NorvaLor.Resources.warning, RallaLix.Model.Properties.Settings.Default.WARNING_ICON_16), (int)IconState.Error);
		}

        /// <summary>
        /// Creates the worker, the login manager and the notification manager, and wires their
        /// events. The Load handler uses all of these, so this must be called before the form is
        /// shown.
        /// </summary>
        public void InitializeApplication() {
            // The menu check mirrors the saved autostart option; MenuItemClick keeps the two in
            // step afterwards.
            miCon_AutoRunApp.Checked = Options.Instance.AppOptions.AutoStartApp;
            this.mainThreadManager = new MessagesMap();
            this.loginManager = new LogInManager();
            this.loginManager.LostConnection += new EventHandler(loginManager_LostConnection);
            this.loginManager.Reconnect += new EventHandler(loginManager_Reconnect);
            notifyManager = new Leaf.Controls.SystemTrayNotificationManager(this);

            notifyManager.CopyIPClick += notifyManager_CopyIPClick;
            notifyManager.BrowseClick += notifyManager_BrowseClick;
            notifyManager.ReadyDROPClick += notifyManager_ReadyDROPClick;
            notifyManager.WebAdminClick += notifyManager_WebAdminClick;
            notifyManager.ReconnectClick += notifyManager_ReconnectClick;
            
            Options.Instance.PropertyChanged += new PropertyChangedEventHandler(OptionsPropertyChanged);

            // Attaching the context menu here is also what makes Dispose clear the remote folders
            // later.
            this.notifyIcon.ContextMenuStrip = contMenu;
            this.notifyIcon.MouseDoubleClick += new MouseEventHandler(notifyIcon_MouseDoubleClick);
            this.notifyIcon.MouseClick += new MouseEventHandler(notifyIcon_MouseClick);
        }

        #region Nat CAD
        /// <summary>
        /// Returning null gives this MarshalByRefObject an infinite remoting lifetime, so its lease
        /// never expires.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService() {
            return null;
        }
        #endregion

        /// <summary>
        /// Runs UIUpdate synchronously on the UI thread. Any exception, such as a missing or
        /// destroyed window handle, is swallowed. The result is null either way, because UIUpdate
        /// never assigns one.
        /// </summary>
        public object Update(UIEventArgs args) {
            try {
                return this.Invoke(UIUpdater, new object[] { args });
            } catch { }
            return null;
        }

        /// <summary>
        /// Does nothing when notifications are disabled, either by the option or by quiet start.
        /// The balloon is shown through the owner form if there is one, otherwise through this
        /// form.
        /// </summary>
        public void ShowBalloon(string msg) {
            if (notifyManager.EnableNotification) {
                DalvaViaMethodInvoker invd = null;
                Form form = (Owner != null) ? Owner : this;
                if (invd == null) {
                    invd = () => {
                        notifyIcon.BalloonTipText = msg;
                        notifyIcon.ShowBalloonTip(Settings.Default.SYSTEM_TRAY_BALLOON_TIMEOUT);
                        return null;
                    };
                }
                InvokeHelper.Invoke(form, invd);
            }
        }

        /// <summary>
        /// The marker is both the notification manager's key and the Name of the tray submenu
        /// items, so both views change together.
        /// </summary>
        public void AddSystemTrayNotification(string marker, NotifyCtxItemArgs ctx) {
            notifyManager.AddNotification(marker, ctx);
            UpdateSystemTrayMenu(marker, ctx);
        }

        /// <summary>
        /// Passing a null context to UpdateSystemTrayMenu removes the marker's items from all four
        /// submenus.
        /// </summary>
        public void RemoveSystemTrayNotification(string marker) {
            notifyManager.RemoveNotification(marker);
            UpdateSystemTrayMenu(marker, null);
        }

        /// <summary>
        /// Queues a start with only three list slots, so StartReadyDropAsync uses the default local
        /// folder, no share and no command.
        /// </summary>
        public void AutoStartReadyDrop(string ip, string netId, string userId) {
            if (((ObdaRa.Utils.Options.IAgentAppData)(Options.Instance.AppOptions)).AutoStartReadyDrop) {
                var args = new List<string>();               
                args.Add(ip);
                args.Add(netId);
                args.Add(userId);
                
                ThreadPool.QueueUserWorkItem(new WaitCallback(StartReadyDropAsync), args);
            }
        }

        /// <summary>
        /// Builds the positional list that StartReadyDropAsync reads by count: device IP, network
        /// id, user id, share, local folder, command. The network id comes from the main panel's
        /// member lookup.
        /// </summary>
        public void StartReadyDrop(string userId, string devIP, string share, string local, string cmd) {
            var user = pnlMain.GetUser(userId);
            string netId;
            pnlMain.LookUpMember(userId, -1, out netId);
            
            var args = new List<string>();
            args.Add(devIP);
            args.Add(netId);
            args.Add(userId);
            args.Add(share);

            // A command keeps its own slot, so the local folder's slot is filled before it.
            if (!string.IsNullOrEmpty(local) || !string.IsNullOrEmpty(cmd)) {
                args.Add(local);
            }
            
            if (!string.IsNullOrEmpty(cmd)) {
                args.Add(cmd);
            }
            
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartReadyDropAsync), args);
        }

        /// <summary>
        /// Rebuilds the key the same way the start did (user id followed by the share, or the id
        /// alone) and closes the process stored under its hash. GetUser must find the user; a null
        /// result throws when UserID is read.
        /// </summary>
        public void StopReadyDrop(string userId, string devIP, string share) {
            var user = pnlMain.GetUser(userId) as IContactBase;

            string strHashProcess = user.UserID + (!string.IsNullOrEmpty(share) ? share : string.Empty);
            var hash = strHashProcess.GetHashCode();
            ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).CloseHashedProcess(hash);
        }

        /// <summary>
        /// Sends WM_COMMAND with the pause id from settings to the process stored under the same
        /// user-plus-share hash.
        /// </summary>
        public void SuspendReadyDrop(string userId, string devIP, string share) {
            var user = pnlMain.GetUser(userId) as IContactBase;

            string strHashProcess = user.UserID + (!string.IsNullOrEmpty(share) ? share : string.Empty);
            var hash = strHashProcess.GetHashCode();
            ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).SendCmdToHashedProcess(hash, Msg.WM_COMMAND, (IntPtr)Settings.Default.ID_APPLICATION_PAUSENOTOGGLE_SYNCING, IntPtr.Zero);
        }

        /// <summary>
        /// Same key scheme as SuspendReadyDrop, but sends the resume id.
        /// </summary>
        public void ResumeReadyDrop(string userId, string devIP, string share) {
            var user = pnlMain.GetUser(userId) as IContactBase;

            string strHashProcess = user.UserID + (!string.IsNullOrEmpty(share) ? share : string.Empty);
            var hash = strHashProcess.GetHashCode();
            ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).SendCmdToHashedProcess(hash, Msg.WM_COMMAND, (IntPtr)Settings.Default.ID_APPLICATION_RESUMENOTOGGLE_SYNCING, IntPtr.Zero);
        }

        /// <summary>
        /// Sends WM_GET_TEXT with the hash as lParam, then returns whatever text the WM_COPYDATA
        /// handler last stored under that hash.
        /// </summary>
        public string GetReadyDropStatus(string userId, string devIP, string share) {
            var user = pnlMain.GetUser(userId) as IContactBase;

            string strHashProcess = user.UserID + (!string.IsNullOrEmpty(share) ? share : string.Empty);
            var hash = strHashProcess.GetHashCode();
            ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).SendCmdToHashedProcess(hash, Msg.WM_GET_TEXT, IntPtr.Zero, new IntPtr(hash));
            return ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).GetHashedProcessEvent(hash);
        }

        #region \IMainAppCmds

        /// <summary>
        /// Reads through loginManager, so it is valid only after InitializeApplication.
        /// </summary>
        public LogInState LogInState {
            get { return loginManager.GetStatus(); }
        }

        public MessagesMap MainThreadManager {
            get { return mainThreadManager; }
        }

        /// <summary>
        /// The main panel serves as the data source for networks and members.
        /// </summary>
        public IData Data {
            get { return pnlMain; }
        }

        public bool IsReady {
            get { return isReady; }
        }

        public IContainer Components {
            get { return components; }
        }

        #endregion

        #endregion

        #region Event Handlers
		/// <summary>
		/// Marks the form ready, shows the logged-out state and tries an automatic login.
		/// Afterwards it clears the INSTALL and LAUNCH flags, so only this first AutoLogin is
		/// blocked by an install start; later calls after the options dialog are not.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e) {
            this.isReady = true;
            ToggleDisplay(DISPLAY_MODE.Unlogged);
            AutoLogin();
			// For example, a start type of INSTALL|QUIET becomes QUIET; any other flags are kept.
			LeafClientApp.StartAppType = (LeafClientApp.StartAppType & ~StartAppType.INSTALL) & ~StartAppType.LAUNCH;
            
            // Notification visibility is decided once here and again whenever the option changes.
            notifyManager.EnableNotification = EnableNotificationWindow(Options.Instance.AppOptions.EnableNotification);
		}
		
		/// <summary>
		/// Dispatches by comparing the clicked item's Text with setting and resource strings, so
		/// the single login/logout item acts according to the text EnableMenu last set. The first
		/// match returns; a cancelled properties dialog falls through to comparisons that no longer
		/// match.
		/// </summary>
		private void MenuItemClick(object sender, EventArgs e) {
			if ((sender as ToolStripMenuItem) != null) {
				if ((sender as ToolStripMenuItem).Text == Settings.Default.AUTORUN_MENU) {
                    if ((sender as ToolStripMenuItem).Checked) {
                        // The chained assignment flips the check mark and the saved option
                        // together, and the options are saved immediately.
                        Options.Instance.AppOptions.AutoStartApp = (sender as ToolStripMenuItem).Checked = false;
                    } else {
                        Options.Instance.AppOptions.AutoStartApp = (sender as ToolStripMenuItem).Checked = true;
                    }
										
                    Options.Instance.SaveOptions();
                    return;
                } 
                
				if ((sender as ToolStripMenuItem).Text == Settings.Default.LOGIN_MENU) {
					// Uses the stored credentials; if they are empty, LogIn may open the options
					// dialog first.
					LogIn(this.loginManager.UserId, this.loginManager.Password);
					return;
				}

				if ((sender as ToolStripMenuItem).Text == Settings.Default.LOGOUT_MENU) {
					PreLogOut(UserAction.LogOut);
					return;
				}

				if ((sender as ToolStripMenuItem).Text == NorvaLor.Resources.MMENU_NAME_CONNECT) {
                    // Opening the folder is queued to the thread pool, so starting the explorer
                    // does not block the tray menu.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(StartExplorerAsync), BelvaTro.ShareContainer.GetRemoteFolder(NorvaLor.Resources.APP_SHARES));
                    return;
				}

				if ((sender as ToolStripMenuItem).Text == Settings.Default.PROPERTIES_MENU) {
                    // The login is retried only when the dialog closes with OK.
                    if (System.Windows.Forms.DialogResult.OK == loginManager.ShowOptions(null, TabFocus.General, LogInError.None)) {
						AutoLogin();
                        return;
					}
				}

				if ((sender as ToolStripMenuItem).Text == Settings.Default.VIEW_PROFILE_MENU) {
					string error = string.Empty;
					Configuration.StartIExplorer(Settings.Default.LINK_VIEW_PROFILE, out error);
					return;
				}

				if ((sender as ToolStripMenuItem).Text == Settings.Default.ABOUT_MENU) {
					// Lists the files beside the executable plus three driver files under the
					// system folder's drivers directory. SpecialFolder.System is passed as a
					// CSIDL, since the enum values equal the shell's CSIDL numbers.
					using (var aboutDlg = new Leaf.Controls.Utils.AboutForm()) {
                        try {
                            var dirExe = (new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location)).Directory;
                            aboutDlg.LoadFilesList(dirExe.GetFiles());

                            var systemFolder = new System.Text.StringBuilder();
                            Win32API.SHGetFolderPath(IntPtr.Zero, (int)System.Environment.SpecialFolder.System, System.IntPtr.Zero, 0, systemFolder);
                            aboutDlg.LoadFiles(Path.Combine(Path.Combine(systemFolder.ToString(), "drivers"), "FwHookDrv.sys"));
                            aboutDlg.LoadFiles(Path.Combine(Path.Combine(systemFolder.ToString(), "drivers"), "calmetro.sys"));
                            aboutDlg.LoadFiles(Path.Combine(Path.Combine(systemFolder.ToString(), "drivers"), "fwleaf.sys"));

                            aboutDlg.ShowDialog(this);
                        } finally {
                            if (aboutDlg != null) {
                                aboutDlg.Dispose();
                            }
                        }
                    }
					return;
				}
				
                if ((sender as ToolStripMenuItem).Text == Settings.Default.EXIT_MENU) {
                    Exit();
                    return;
                }

				if ((sender as ToolStripMenuItem).Text == Settings.Default.ADD_USER_TONETWORK_MENU) {
                    (new UserForm(TypeWindow.AddRemUser, Data.Networks)).ShowDialog(this);
				    return;
				}

				if ((sender as ToolStripMenuItem).Text == Settings.Default.CREATE_NETWORK_MENU) {
					(new UserForm(TypeWindow.CreateNet, Data.Networks)).ShowDialog(this);
					return;
				}
                
                if ((sender as ToolStripMenuItem).Text == NorvaLor.Resources.MMENU_SHOW_DEVICES) {
                    notifyManager.Show();
                    return;
                }
			}
		}

        /// <summary>
        /// Chooses the action by the text of the parent menu item. The clicked item's Tag carries
        /// the NotifyCtxItemArgs that CreateStripMenu stored.
        /// </summary>
        private void SubMenuItemClick(object sender, EventArgs e) {
            if ((sender as ToolStripItem).OwnerItem.Text == NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_OPEN_FLDR) {
                var item = ((NotifyCtxItemArgs)(sender as ToolStripItem).Tag);
                // The device IP is turned into a URL and opened on a pool thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback(StartExplorerAsync), (StringUtils.GetIP(item.Context.ip).PrepareURL()));
                return;
            }

            if ((sender as ToolStripItem).OwnerItem.Text == NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_OPEN_RD) {
                var item = ((NotifyCtxItemArgs)(sender as ToolStripItem).Tag);

                var args = new List<string>();
                args.Add(StringUtils.GetIP(item.Context.ip));
                args.Add(item.Context.netId);
                args.Add(item.Context.userId);

                // Starts the external process with three slots, so it uses the default folder
                // named after the user id. In parallel it opens a local folder named after the
                // network owner's truncated id.
                ThreadPool.QueueUserWorkItem(new WaitCallback(StartReadyDropAsync), args);
                
                var owner = Data.Networks.GetObjectById(item.Context.netId).NetworkOwner;
                var local = string.Format("{0}\\{1}", Options.Instance.AppOptions.ReadyDropFolder, owner.TruncateUserID());
                
                ThreadPool.QueueUserWorkItem(new WaitCallback(StartExplorerAsync), local);
                return;
            }

            if ((sender as ToolStripItem).OwnerItem.Text == NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_CALL_ADMIN_PAGE) {
                var item = ((NotifyCtxItemArgs)(sender as ToolStripItem).Tag);
                string error = string.Empty;
                Configuration.StartIExplorer(string.Format("https://{0}/admin", StringUtils.GetIP(item.Context.ip)), out error);
                return;
            }

            if ((sender as ToolStripItem).OwnerItem.Text == NorvaLor.Resources.NOTIFY_WINDOW_CTX_MENU_LEAVE_NT) {
                var item = ((NotifyCtxItemArgs)(sender as ToolStripItem).Tag);

                // Only a Yes answer removes the tray entries for this network id and queues a
                // delete-member message for the worker, under the current user's name.
                if (ShowQuestion(TypeIcon.LeavingNetwork, 
                    string.Format(NorvaLor.Resources.DELETE_MEMBER_QUESTION, 
                    Data.Networks.GetObjectById(item.Context.netId).NetworkOwner))) {
                    this.RemoveSystemTrayNotification(item.Context.netId);
                    var ev = new LocalDeleteMemberNotification();
                    ev.network = Convert.ToInt64(item.Context.netId);
                    ev.username = ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Name;
                    this.MainThreadManager.AddMessage(ev);
                }

                return;
            }
        }
        
        /// <summary>
        /// A left double-click opens the shares folder when the shares item is enabled, which
        /// happens only while logged in. Otherwise it starts a login with the stored credentials.
        /// </summary>
        protected void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                notifyManager.DoubleClick = true;
                if (this.miCon_ViewFolders.Enabled) {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(StartExplorerAsync), BelvaTro.ShareContainer.GetRemoteFolder(NorvaLor.Resources.APP_SHARES));
                } else {
                    this.LogIn(this.loginManager.UserId, this.loginManager.Password);
                }
            }
        }

        /// <summary>
        /// While the icon container is paired to the Error state, a left click shows the connection
        /// error instead of the device window.
        /// </summary>
        protected void notifyIcon_MouseClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                if (stiContainer.GetPairedItem() == (int)IconState.Error) {
                    this.ShowError(NorvaLor.Resources.NET_CONNECTION_ERROR, (int)TypeIcon.Error);
                    return;
                }
                
                notifyManager.Show();
            }
        }
        
        /// <summary>
        /// Runs when the P2P locker starts. These three P2P handlers are attached only in the
        /// logged-in display mode.
        /// </summary>
        private void P2PLocker_OnStart(object State) {
            this.EnableAddUserMenu(false);
        }

        private void P2PLocker_OnStop(object State) {
            this.EnableAddUserMenu(true);
            notifyManager.ShowProgress(false);
            this.SetIcon(IconState.LogedIn);

            // After P2P work ends, a balloon reports any P2P errors the panel collected, then any
            // users with limited connections.
            if (!pnlMain.P2PErrors.IsEmpty) {
                this.ShowBalloon(NorvaLor.Resources.P2P_CONNECTION_ERROR_EXT);
            }

            if (ReallyP2PConnMap.LimitedConnectedUsers().Count > 0) {
                ShowBalloon(string.Format(NorvaLor.Resources.P2P_CONNECTION_WARNING, LimitedConnectedUsersLine()));
            }
        }

        /// <summary>
        /// Also attached to the login locker by LogIn. The state is cast to bool, so every locker
        /// raising this must pass a bool: true shows the logged-in icon and false shows the
        /// progress icon.
        /// </summary>
        private void P2PLocker_OnTick(object State) {
            notifyManager.ShowProgress(true);
    		if ((bool)State) {
                this.SetIcon(IconState.LogedIn);
            } else {
                this.SetIcon(IconState.Progress);
            }
        }

        /// <summary>
        /// The reconnect timer is routed through Update, so the WM_USER_TIMER login attempt runs on
        /// the UI thread.
        /// </summary>
        private void loginManager_Reconnect(object sender, EventArgs e) {
            this.Update(new UIEventArgs(Msg.WM_USER_TIMER));
        }

        private void loginManager_LostConnection(object sender, EventArgs e) {
            mainThreadManager.ConnectionLost();
        }

        /// <summary>
        /// Marks the login as in progress and shows progress in the notification window.
        /// </summary>
        private void LoginLocker_OnStart(object state) {
            notifyManager.ShowProgress(true);
            loginManager.SetStatus(LogInState.Processing);
        }

        /// <summary>
        /// Attached by PreLogOut and detached again in OnLogoutSuccessful.
        /// </summary>
        private void LogOutLocker_OnStart(object state) {
            loginManager.SetStatus(LogInState.Processing);
        }

        /// <summary>
        /// Only two option names are acted on. The notification switch is re-evaluated together
        /// with the quiet-start rule, and the P2P client's debug level is set only when logging is
        /// turned on.
        /// </summary>
        private void OptionsPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case "EnableNotification":
                    notifyManager.EnableNotification = EnableNotificationWindow(Options.Instance.AppOptions.EnableNotification);
                    break;

                case "EnableLogFile":
                    Configuration.EnableLogging = Options.Instance.AppOptions.EnableLogFile;
                    if (Configuration.EnableLogging) {
                        P2PClientManager.SetParam(P2PClientManager.PARAM_DEBUG, (int)NorvaLor.Properties.Settings.Default.LOG_LEVEL);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each of these handlers serves a device row in the notification window, mirroring the
        /// matching tray submenu actions.
        /// </summary>
        private void notifyManager_WebAdminClick(object sender, DeviceViewItem arg) {
            string error = string.Empty;
            Configuration.StartIExplorer(string.Format("https://{0}/admin", StringUtils.GetIP(arg.DevIP)), out error);
        }

        private void notifyManager_ReadyDROPClick(object sender, DeviceViewItem arg) {
            var args = new List<string>();
            args.Add(StringUtils.GetIP(arg.DevIP));
            args.Add(arg.Id);
            args.Add(arg.DevId);
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartReadyDropAsync), args);

            var owner = Data.Networks.GetObjectById(arg.Id).NetworkOwner;
            var localPath = string.Format("{0}\\{1}", Options.Instance.AppOptions.ReadyDropFolder, owner.TruncateUserID());
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartExplorerAsync), localPath);
        }

        private void notifyManager_BrowseClick(object sender, DeviceViewItem arg) {
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartExplorerAsync), (StringUtils.GetIP(arg.DevIP).PrepareURL()));
        }

        private void notifyManager_CopyIPClick(object sender, DeviceViewItem arg) {
            Clipboard.SetText(StringUtils.GetIP(arg.DevIP), TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// Reconnects the network of every selected row, one at a time.
        /// </summary>
        private void notifyManager_ReconnectClick(object sender, DeviceViewItems arg) {
            foreach (var item in arg) {
                pnlMain.P2PConnect(Data.Networks.GetObjectById(item.Id), true, false);
            }
        }
		#endregion		

		#region Private Methods
		/// <summary>
		/// Every message goes to the main panel first. The switch then adds the form-level
		/// reaction; member, network and request messages need none. Exceptions are logged and
		/// swallowed so one bad message does not break the UI thread.
		/// </summary>
		private object UIUpdate(UIEventArgs args_) {
            object result = null;
            try {
                if (args_ != null) {
                    this.pnlMain.MPUpdate(args_);
                    switch (args_.MsgId) {
                        case Msg.WM_USER_MEMBERADD:
                        case Msg.WM_USER_MEMBERDEL:
                        case Msg.WM_USER_MEMBERCLEAR:
                        case Msg.WM_USER_NETADD:
                        case Msg.WM_USER_NETDEL:
                        case Msg.WM_USER_REQDEL:
                        case Msg.WM_USER_REQCLEAR:
                        case Msg.WM_USER_REQADD:
                        case Msg.WM_USER_REQANS:
                        case Msg.WM_USER_REQLOAD:
                        case Msg.WM_USER_MEMBERLOAD:
                        case Msg.WM_USER_MEMBERUDATE:
                        case Msg.WM_USER_SERVICENET:
                        case Msg.WM_USER_SERVICEMEMBER:
                            break;
                        case Msg.WM_USER_LOGOUT:
                            this.PreLogOut(UserAction.LogOut);
                            break;
                        case Msg.WM_USER_P2PCONNECTED:
                            if (this.OnP2PConnected != null) {
                                this.OnP2PConnected(this, new EventArgs());
                            }
                            break;
                        case Msg.WM_USER_P2PDISCONNECTED:
                            if (this.OnP2PDisconnected != null) {
                                this.OnP2PDisconnected(this, new EventArgs());
                            }
                            break;
                        // If the message carries no user id or password, the stored credentials
                        // are used. Otherwise the given ones are used, and "remember" defaults to
                        // true when that key is absent.
                        case Msg.WM_USER_TIMER:
                            if (StringUtils.IsEmpty((string)args_.hash["userid"]) || StringUtils.IsEmpty((string)args_.hash["password"])) {
                                this.LogIn(this.loginManager.UserId, this.loginManager.Password);
                            } else {
                                bool remember = args_.hash.ContainsKey("remember") ? (bool)args_.hash["remember"] : true;
                                this.LogIn(args_.hash["userid"].ToString(), args_.hash["password"].ToString(), remember);
                            }
                            break;
                        case Msg.WM_USER_REQCLEARSYSTRAYNOTIFY:
                            notifyManager.ClearNotifications();
                            UpdateSystemTrayMenu(string.Empty, null);
                            break;
                        case Msg.WM_USER_LOGINERROR:
                            this.OnLoginError();
                            break;
                        case Msg.WM_USER_LOGINNETERROR:
                            this.OnLoginNetError();
                            break;
                        case Msg.WM_USER_INITAPP:
                            this.OnAppInitSuccessful();
                            break;
                        case Msg.WM_USER_LOGINSUCCESSFUL:
                            this.OnLoginSuccessful();
                            break;

                        case Msg.WM_USER_REFRESHBALLOON:
                            this.SetNotifyIconText(args_.hash["NTFY_STR"].ToString());
                            break;

                        // Exit may not close at once: if the worker is alive, it only starts the
                        // logout.
                        case Msg.WM_USER_CLOSE:
								this.Exit();
                            break;
                        // Server loss and connection loss are treated the same way.
                        case Msg.WM_USER_CONNECTION_SERVER_LOST:
                            this.OnNetConnError();
                            break;
                        case Msg.WM_USER_CONNECTION_LOST:
                            this.OnNetConnError();
                            break;
                        case Msg.WM_USER_CONNECTION_RESTORED:
                            this.OnRestoreWebConn();
                            break;
                        case Msg.WM_USER_RESTARTAPP:
                            this.OnRestartApp();
                            break;
                        case Msg.WM_USER_LOGOUTSUCCESSFUL:
                            this.OnLogoutSuccessful();
                            break;
                        case Msg.WM_USER_ERROR_ON_PAGE:
                            ShowError((string)args_.hash["MessageError"], (int)args_.hash["IconType"]);
                            break;
                        case Msg.WM_USER_CONNECTION_WAIT:
                            OnSetWaitingConnState();
                            break;
                        case Msg.WM_USER_CONNECTING:
                            OnNetConnSuccessful();
                            break;
                        // Opens the options on the network tab and retries the automatic login on
                        // OK.
                        case Msg.WM_USER_OPTIONS:
                            if (loginManager.ShowOptions(null, TabFocus.Network, LogInError.None) == System.Windows.Forms.DialogResult.OK) {
                                AutoLogin();
                            }
                            break;
                    }
                }

            } catch (Exception e) {
                Configuration.ToConsole("MainForm exception - {0}.", e.Message);
            }
            return result;
		}

		/// <summary>
		/// Clears the error pair, saves the login settings and shows a balloon. The switch to the
		/// logged-in display waits for WM_USER_INITAPP.
		/// </summary>
		private void OnLoginSuccessful() {
            this.stiContainer.ResetPair();
            this.loginManager.SaveSettings();
            ShowBalloon(String.Format(NorvaLor.Resources.SUCCESSFULLY_LOGGEDIN, NorvaLor.Resources.DEFAULT_CAPTION));
        }

		/// <summary>
		/// Switches to the logged-in display, which attaches the P2P locker handlers. It then
		/// detaches the tick handler LogIn added to the login locker and unlocks it, so the next
		/// login starts clean.
		/// </summary>
		private void OnAppInitSuccessful() {
            this.ToggleDisplay(DISPLAY_MODE.Logged);
            this.loginManager.SetStatus(LogInState.LogIn);

			LeafClientApp.Locker.LoginLocker.OnTick -= P2PLocker_OnTick;
            LeafClientApp.Locker.LoginLocker.IsLocked = false;
            
            if (OnLoggedIn != null) {
                this.OnLoggedIn(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns to the logged-out state and releases the login locker like the other outcomes.
        /// Unless started quietly, it reopens the options with an incorrect-data hint and retries
        /// on OK.
        /// </summary>
        private void OnLoginError() {
            this.ToggleDisplay(DISPLAY_MODE.Unlogged);
            this.loginManager.SetStatus(LogInState.LoginError);
            LeafClientApp.Locker.LoginLocker.OnTick -= P2PLocker_OnTick;
            LeafClientApp.Locker.LoginLocker.IsLocked = false;

            if (OnLoggedIn != null) {
                this.OnLoggedIn(this, new EventArgs());
            }

            if ((LeafClientApp.StartAppType & StartAppType.QUIET) != StartAppType.QUIET && DialogResult.OK == loginManager.ShowOptions(null, TabFocus.General, LogInError.IncorrectData)) {
				this.LogIn(loginManager.UserId, loginManager.Password);
            }
        }

		/// <summary>
		/// Same release as OnLoginError, but the status becomes Unlogged and, unless quiet, the
		/// connection-error question is shown instead of the options.
		/// </summary>
		private void OnLoginNetError() {
            this.ToggleDisplay(DISPLAY_MODE.Unlogged);
            this.loginManager.SetStatus(LogInState.Unlogged);
            LeafClientApp.Locker.LoginLocker.OnTick -= P2PLocker_OnTick;
            LeafClientApp.Locker.LoginLocker.IsLocked = false;

            if (OnLoggedIn != null) {
                this.OnLoggedIn(this, new EventArgs());
            }

            if ((LeafClientApp.StartAppType & StartAppType.QUIET) != StartAppType.QUIET) {
                ShowConnError();
            }
        }

        /// <summary>
        /// Besides the usual login-locker release, this unlocks the logout locker and detaches the
        /// start handler that PreLogOut attached, and only then raises OnLoggedOut.
        /// </summary>
        private void OnLogoutSuccessful() {
            this.stiContainer.ResetPair();
			this.ToggleDisplay(DISPLAY_MODE.Unlogged);
            this.loginManager.SetStatus(LogInState.Unlogged);
            LeafClientApp.Locker.LoginLocker.OnTick -= P2PLocker_OnTick;
            LeafClientApp.Locker.LoginLocker.IsLocked = false;

            if (OnLoggedIn != null) {
                this.OnLoggedIn(this, new EventArgs());
            }

            LeafClientApp.Locker.LogOutLocker.IsLocked = false;
            LeafClientApp.Locker.LogOutLocker.OnStart -= LogOutLocker_OnStart;

            if (OnLoggedOut != null) {
				this.OnLoggedOut(this, new EventArgs());
            }
        }

		/// <summary>
		/// Pairs the logged-in icon with the error icon, so notifyIcon_MouseClick shows an error
		/// until OnRestoreWebConn or a later success resets the pair.
		/// </summary>
		private void OnNetConnError() {
            ShowBalloon(NorvaLor.Resources.NET_CONNECTION_ERROR);
			this.EnableShareMenu(false);
            this.SetNotifyIconText(string.Format("{0} (Offline) - Verifying server connection...", Configuration.AppDescription));
			stiContainer.SetPair((int)IconState.LogedIn, (int)IconState.Error);
			this.SetIcon(IconState.Error);
		}
        
        private void OnRestoreWebConn() {
            ShowBalloon(NorvaLor.Resources.WEB_CONNECTION_RESTORE);
            this.EnableShareMenu(true);
            this.SetNotifyIconText(string.Format("{0} (Online) - {1}", Configuration.AppDescription, ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Alias));
			stiContainer.ResetPair();
            this.SetIcon(IconState.LogedIn);
		}

        /// <summary>
        /// Maps the worker's last user action to the exit type: Restart gives RESTART, LogOut gives
        /// POWEROFF, and LogOut|PowerOff gives RESTART. Any other action leaves the exit type
        /// unchanged before Exit.
        /// </summary>
        private void OnRestartApp() {
			if (mainThreadManager.UserAction == UserAction.Restart) {
				LeafClientApp.ExitAppType = ExitAppType.RESTART;
			} else {
                if (mainThreadManager.UserAction == UserAction.LogOut) {
					LeafClientApp.ExitAppType = ExitAppType.POWEROFF;
				} else {
                    if (mainThreadManager.UserAction == (UserAction.LogOut | UserAction.PowerOff))
                        LeafClientApp.ExitAppType = ExitAppType.RESTART;
				}
			}
			this.Exit();
		}

        /// <summary>
        /// Starts the reconnect timer, whose tick comes back through loginManager_Reconnect, and
        /// shows the logged-out state meanwhile.
        /// </summary>
        private void OnSetWaitingConnState() {
            loginManager.StartReconnectTimer();
            this.ToggleDisplay(DISPLAY_MODE.Unlogged);
            this.SetNotifyIconText(string.Format("{0} (Offline) - Waiting for server connection...", Configuration.AppDescription));
            
        }

        /// <summary>
        /// Stops the reconnect timer and clears any error pairing once a connection is being made.
        /// </summary>
        private void OnNetConnSuccessful() {
            this.stiContainer.ResetPair();
            this.SetIcon(IconState.LogedIn);
            loginManager.StopReconnectTimer();
        }

        /// <summary>
        /// For example, a 70-character status keeps its first 60 characters plus "...", so 63
        /// characters are shown.
        /// </summary>
        private void SetNotifyIconText(string notify) {
            if (notify.Length > notifyIconTextLenght) {
                notifyIcon.Text = string.Format("{0}...", notify.Substring(0, notifyIconTextLenght));
            } else {
                notifyIcon.Text = notify;
            }
        }

        /// <summary>
        /// Returns the icon as well, so callers can also use it as the form's own icon.
        /// </summary>
        private Icon SetIcon(IconState iState) {
            return (notifyIcon.Icon = stiContainer[(int)iState]);
        }

		/// <summary>
		/// Unlogged detaches the three P2P locker handlers and Logged attaches them. Each Logged
		/// call must therefore be balanced by an Unlogged call, or the handlers run more than once.
		/// Logged also deletes the remote folders.
		/// </summary>
		private void ToggleDisplay(DISPLAY_MODE mode) {
			this.SuspendLayout();
			this.displayMode = mode;
			switch (mode) {
				case DISPLAY_MODE.Unlogged:
                    pnlMain.LogStateChanged(false);
					
					LeafClientApp.Locker.P2PLocker.OnStart -= P2PLocker_OnStart;
					LeafClientApp.Locker.P2PLocker.OnStop -= P2PLocker_OnStop;
					LeafClientApp.Locker.P2PLocker.OnTick -= P2PLocker_OnTick;

					this.SetNotifyIconText(string.Format("{0} (Offline)", Configuration.AppDescription));
					this.EnableMenu(false);
                    this.VisibleAddUserMenu();
                    this.EnableShareMenu(false);
					this.Icon = this.SetIcon(IconState.Unlogged);
                    notifyManager.ShowProgress(false);
					break;
				case DISPLAY_MODE.Logged:
                    pnlMain.LogStateChanged(true);
					
					LeafClientApp.Locker.P2PLocker.OnStart += P2PLocker_OnStart;
					LeafClientApp.Locker.P2PLocker.OnStop += P2PLocker_OnStop;
					LeafClientApp.Locker.P2PLocker.OnTick += P2PLocker_OnTick;

                    this.SetNotifyIconText(string.Format("{0} (Online) - {1}", Configuration.AppDescription, ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Alias));
                    this.EnableMenu(true);
                    this.VisibleAddUserMenu();
                    this.EnableShareMenu(true);
                    this.Icon = this.SetIcon(IconState.LogedIn);

					this.ClearRemoteFolders();
					break;
			}
			this.ResumeLayout(true);
		}

        private void InitializeBalloon() {
            notifyIcon.BalloonTipTitle = NorvaLor.Resources.DEFAULT_CAPTION;
            notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
        }

		/// <summary>
		/// True means logged in: the item becomes the logout entry and the properties entry is
		/// disabled, so options can only be edited while logged out. LogIn calls this as soon as
		/// the worker starts.
		/// </summary>
		private void EnableMenu(bool enabled) {
			this.miCon_LogInOut.Enabled = true;
            this.miCon_LogInOut.Text = enabled ? Settings.Default.LOGOUT_MENU : Settings.Default.LOGIN_MENU;
			this.miCon_Properties.Enabled = !enabled;
		}

		/// <summary>
		/// Used while a logout is running, so no menu action can start a second login or logout
		/// until ToggleDisplay restores the items.
		/// </summary>
		private void DisableMenu() {
			this.miCon_LogInOut.Enabled = false;
			this.miCon_Properties.Enabled = false;
			this.miCon_ViewFolders.Enabled = false;
		}

		private void VisibleAddUserMenu() {
			int countNetworks = this.Data.Networks.Count;
		}

		private void EnableAddUserMenu(bool enabled) {
		}

		/// <summary>
		/// The shares entry follows the connection state, and notifyIcon_MouseDoubleClick uses its
		/// Enabled flag as the online test.
		/// </summary>
		private void EnableShareMenu(bool enabled) {
			this.miCon_ViewFolders.Enabled = enabled;
		}

        /// <summary>
        /// A Yes answer opens the network options with a wrong-settings hint, and OK there retries
        /// the automatic login.
        /// </summary>
        private void ShowConnError() {
            SafetyWindowShower<Leaf.Controls.QuestionForm> sws = new SafetyWindowShower<Leaf.Controls.QuestionForm>();            
			if (DialogResult.Yes == sws.Show(null, RallaLix.Model.utils.UI.TypeIcon.LeavingNetwork, new object[]{ 
						NorvaLor.Resources.CONNECTION_ERROR_CAPTION,
                        NorvaLor.Resources.NET_CONNECTION_ERROR
					}).DialogResult) {
                if (DialogResult.OK == loginManager.ShowOptions(null, TabFocus.Network, LogInError.WrongSettings)) {
					AutoLogin();
                }
			}
		}
        
        /// <summary>
        /// The integer icon type from the message is cast back to TypeIcon.
        /// </summary>
        private void ShowError(string error, int iconType) {
            SafetyWindowShower<Leaf.Controls.MessageForm> sws = new SafetyWindowShower<Leaf.Controls.MessageForm>();            
			sws.Show(null, (RallaLix.Model.utils.UI.TypeIcon)iconType, new object[]{ 
						NorvaLor.Resources.DEFAULT_CAPTION,
                        error
					});
        }

        /// <summary>
        /// Returns true only for Yes; any other dialog result counts as no.
        /// </summary>
        private bool ShowQuestion(TypeIcon icon, string question) {
            SafetyWindowShower<Leaf.Controls.QuestionForm> sws = new SafetyWindowShower<Leaf.Controls.QuestionForm>();
            if (DialogResult.Yes == sws.Show(null, icon, new object[] { 
						NorvaLor.Resources.DEFAULT_CAPTION,
                        question
                    }).DialogResult) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the credentials with the remember flag first, so the following LogIn can fall
        /// back to them.
        /// </summary>
        private void LogIn(string LastUser, string Password, bool Remember) {
            loginManager.SetCredentials(LastUser, Password, Remember);
            this.LogIn(LastUser, Password);
        }

		/// <summary>
		/// With empty credentials it first asks through the options dialog and then takes the
		/// stored credentials. A login starts only if no worker is running and no logout holds the
		/// logout locker; otherwise the call just logs and returns.
		/// </summary>
		private void LogIn(string LastUser, string Password) {
            lock (syncobject) {
                loginManager.StopReconnectTimer();
                if (StringUtils.IsEmpty(LastUser) || StringUtils.IsEmpty(Password)) {
                    if (!this.CanLogIn()) {
                        return;
                    }
                    if (!((ObdaRa.Utils.Options.IAgentAppData)Options.Instance.AppOptions).AutoAuthorization && !loginManager.ForceLogIn) {
                        return;
                    }
                    LastUser = loginManager.UserId;
                    Password = loginManager.Password;
                }

                Configuration.ToConsole("Start loging in.");

                if (!mainThreadManager.IsAlive && !LeafClientApp.Locker.LogOutLocker.IsLocked) {
                    Configuration.ToConsole("Loging in...");

                    this.loginManager.CloseOptions();

                    // The tick handler added here is detached by whichever of the four result
                    // handlers runs.
                    LeafClientApp.Locker.LoginLocker.OnTick += new Locker.Tick(P2PLocker_OnTick);
                    LeafClientApp.Locker.LoginLocker.OnStart += new Locker.Tick(LoginLocker_OnStart);
                    LeafClientApp.Locker.LoginLocker.IsLocked = true;

                    // These configuration values are also what StartReadyDropAsync later puts on
                    // the external process's command line.
                    ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Name = LastUser;
                    ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Password = Password;

                    mainThreadManager.StartWorkThread();
                    this.EnableMenu(true);
                }
                Configuration.ToConsole("Loging in... Out");
            }
		}

		/// <summary>
		/// Skipped while the INSTALL start flag is set; MainForm_Load clears that flag after its
		/// own attempt.
		/// </summary>
		private void AutoLogin() {
            if (((ObdaRa.Utils.Options.IAgentAppData)Options.Instance.AppOptions).AutoAuthorization && 
                ((LeafClientApp.StartAppType & StartAppType.INSTALL) != StartAppType.INSTALL)) {
					this.LogIn(loginManager.UserId, loginManager.Password);
				}
		}

		/// <summary>
		/// Runs after the default WM_CLOSE handling. Errors are swallowed so closing always goes on
		/// to Application.Exit.
		/// </summary>
		private void PreCloseForm() {
            try {
                this.isReady = false;
                this.loginManager.Dispose();
                Application.Exit();
            } catch { }
		}

        /// <summary>
        /// Returns false when a running worker has been told to stop, because the logout then
        /// finishes asynchronously and the caller must not close yet. Returns true when there was
        /// nothing to stop, after switching to the logged-out display. Tray menus and notifications
        /// are cleared in both cases, and exceptions also yield true.
        /// </summary>
        private bool PreLogOut(UserAction userAction) {
            lock (syncobject) {
                try {
                    UpdateSystemTrayMenu(string.Empty, null);
                    notifyManager.ClearNotifications();

                    this.loginManager.StopReconnectTimer();
                    if ((this.mainThreadManager != null) && this.mainThreadManager.IsAlive) {
                        this.DisableMenu();

                        // LogOut alone or LogOut|PowerOff shows "Logging out"; any other action,
                        // such as CriticalErr from Exit, shows "Shutdown".
                        if ((userAction == UserAction.LogOut) || (userAction == (UserAction.LogOut | UserAction.PowerOff)))
                            this.SetNotifyIconText(string.Format("{0} (Offline) - Logging out...", Configuration.AppDescription));
                        else
                            this.SetNotifyIconText(string.Format("{0} (Offline) - Shutdown...", Configuration.AppDescription));

                        LeafClientApp.Locker.LogOutLocker.OnStart += LogOutLocker_OnStart;
                        LeafClientApp.Locker.LogOutLocker.IsLocked = true;

                        this.mainThreadManager.StopWorkThread(userAction);

                        return false;
                    }

                    this.ToggleDisplay(DISPLAY_MODE.Unlogged);                    
                } 
                catch { }

                return true;
            }
		}

        /// <summary>
        /// Power events are debounced by 10 seconds. The first event after a quiet period logs out
        /// with PowerOff and marks the change. The next event more than 10 seconds later clears the
        /// mark and, if the worker's last action was that logout, starts the reconnect timer. For
        /// example, suspend at 0 s logs out, an event at 3 s is ignored, and resume at 60 s
        /// reconnects.
        /// </summary>
        private void PrePowerLose(IntPtr wparam) {
            if (wparam.ToInt32() != PBT_APMPOWERSTATUSCHANGE) {
                Configuration.ToConsole("PBT_APMPOWERSTATUSCHANGE. TimeSpan - {0}",(pmanager.ChangedTime - DateTime.Now).ToString());
                Configuration.ToConsole("DateTime.Now - pmanager.ChangedTime > new TimeSpan(0, 0, 10) = {0}",
                    (DateTime.Now - pmanager.ChangedTime > new TimeSpan(0, 0, 10)).ToString());

                if (!pmanager.IsChanged && (DateTime.Now - pmanager.ChangedTime > new TimeSpan(0, 0, 10))) {
                    this.PreLogOut(UserAction.LogOut | UserAction.PowerOff);
                    pmanager.IsChanged = true;
                    pmanager.ChangedTime = DateTime.Now;
                    Configuration.ToConsole("PBT_APMPOWERSTATUSCHANGE. Stand By state...");
                    return;
                }

                if (pmanager.IsChanged && (DateTime.Now - pmanager.ChangedTime > new TimeSpan(0, 0, 10))) {
                    if ((mainThreadManager.UserAction == (UserAction.LogOut | UserAction.PowerOff))) {
                        loginManager.StartReconnectTimer();
                    }
                    pmanager.IsChanged = false;
                    pmanager.ChangedTime = DateTime.Now;
                    Configuration.ToConsole("PBT_APMPOWERSTATUSCHANGE. Resume OS working...");
                }
            }
        }

		/// <summary>
		/// Closes only when PreLogOut reports nothing left to stop. Otherwise the form stays open
		/// until a later WM_USER_CLOSE or WM_USER_RESTARTAPP message calls Exit again.
		/// </summary>
		private void Exit() {
            if (PreLogOut(UserAction.CriticalErr)) {
				this.Close();
			}
		}

		/// <summary>
		/// Credentials confirmed here are a login the user asked for.
		/// </summary>
		private bool CanLogIn() {
			loginManager.ForceLogIn = DialogResult.OK == loginManager.ShowOptions(null, TabFocus.General, LogInError.None);
			return loginManager.ForceLogIn;
		}

        /// <summary>
        /// Joins each limited user's friendly name, or the truncated id when the member is unknown,
        /// with ", ". For users a and b the builder holds "a, b, " (6 characters), is cut to 4 and
        /// returns "a, b". No users gives an empty string.
        /// </summary>
        private string LimitedConnectedUsersLine() {
            System.Text.StringBuilder result = new System.Text.StringBuilder(); 

            foreach (ReallyP2PConn user in ReallyP2PConnMap.LimitedConnectedUsers()) {
                result.Append((pnlMain.LookUpMember(user.UserId) != null) ? pnlMain.LookUpMember(user.UserId).GetFriendlyName() : user.UserId.TruncateUserID());
                result.Append(", ");
            }

            if (result.Length > 2) {
                result.Length -= 2;
            }
            
            return result.ToString();
        }
		
        /// <summary>
        /// Deletes both folders recursively. Each deletion has its own catch, so a missing or
        /// locked first folder does not stop the second.
        /// </summary>
        private void ClearRemoteFolders() {
            try {
                Directory.Delete(BelvaTro.ShareContainer.GetRemoteFolder(NorvaLor.Resources.APP_SHARES), true);
            } catch { }

            try {
                Directory.Delete(BelvaTro.ShareContainer.GetRemoteFolder(NorvaLor.Resources.MY_APPs), true);
            } catch { }
		}

        private bool VerifyNetwork() {
            return HttpUtils.VerifyConnection(Settings.Default.CONFIG_SERVER, Options.Instance.ProxyOptions.WebProxy);
        }

		/// <summary>
		/// Quiet start forces notifications off, whatever the option says.
		/// </summary>
		private bool EnableNotificationWindow(bool optParam) {
            if ((LeafClientApp.StartAppType & StartAppType.QUIET) == StartAppType.QUIET) {
                return false;
            }

			return optParam;
		}

        /// <summary>
        /// Four cases. A null context with an empty marker clears all four submenus. A null context
        /// with a marker removes that key from all of them. A context without an IP keeps the
        /// marker only under the leave submenu. A context with an IP adds the marker to all four.
        /// Existing items are not rebuilt, so their text stays as first created.
        /// </summary>
        private void UpdateSystemTrayMenu(string marker, NotifyCtxItemArgs ctx) {
            do {
                if (ctx == null) {
                    if (StringUtils.IsEmpty(marker)) {
                        miCon_OpenFolder.DropDownItems.Clear();
                        miCon_OpenReadyDROP.DropDownItems.Clear();
                        miCon_DalvaViaAdmin.DropDownItems.Clear();
                        miCon_LeaveDevice.DropDownItems.Clear();
                    } else {
                        miCon_OpenFolder.DropDownItems.RemoveByKey(marker);
                        miCon_OpenReadyDROP.DropDownItems.RemoveByKey(marker);
                        miCon_DalvaViaAdmin.DropDownItems.RemoveByKey(marker);
                        miCon_LeaveDevice.DropDownItems.RemoveByKey(marker);
                    }
                    break;
                }

                if (StringUtils.IsEmpty(ctx.Context.ip)) {
                    miCon_OpenFolder.DropDownItems.RemoveByKey(marker);
                    miCon_OpenReadyDROP.DropDownItems.RemoveByKey(marker);
                    miCon_DalvaViaAdmin.DropDownItems.RemoveByKey(marker);

                    if (miCon_LeaveDevice.DropDownItems.IndexOfKey(marker) == -1) {
                        ToolStripMenuItem item = this.CreateStripMenu(marker, ctx);
                        miCon_LeaveDevice.DropDownItems.Add(item);
                    }
                    break;
                }

                if (miCon_OpenFolder.DropDownItems.IndexOfKey(marker) == -1) {
                    ToolStripMenuItem item = this.CreateStripMenu(marker, ctx);
                    miCon_OpenFolder.DropDownItems.Add(item);
                }

                if (miCon_OpenReadyDROP.DropDownItems.IndexOfKey(marker) == -1) {
                    ToolStripMenuItem item = this.CreateStripMenu(marker, ctx);
                    miCon_OpenReadyDROP.DropDownItems.Add(item);
                }

                if (miCon_DalvaViaAdmin.DropDownItems.IndexOfKey(marker) == -1) {
                    ToolStripMenuItem item = this.CreateStripMenu(marker, ctx);
                    miCon_DalvaViaAdmin.DropDownItems.Add(item);
                }

                if (miCon_LeaveDevice.DropDownItems.IndexOfKey(marker) == -1) {
                    ToolStripMenuItem item = this.CreateStripMenu(marker, ctx);
                    miCon_LeaveDevice.DropDownItems.Add(item);
                }
            } while (false);
            
            contMenu.Refresh();
        }
        
        /// <summary>
        /// Name is set to the marker so RemoveByKey and IndexOfKey find the item. A new item is
        /// built for each submenu because a ToolStripItem can belong to only one collection at a
        /// time.
        /// </summary>
        private ToolStripMenuItem CreateStripMenu(string marker, NotifyCtxItemArgs ctx) {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Image = NorvaLor.Resources.device48x48;
            item.Name = marker;
            item.Text = ctx.ShortNotification;
            item.Tag = ctx;
            item.Click += new EventHandler(this.SubMenuItemClick);
            return item;
        }
        
        /// <summary>
        /// Thread-pool callback; any error text from the configuration is discarded.
        /// </summary>
        private void StartExplorerAsync(object address) {
            string error = string.Empty;
			ObdaRa.Utils.DalvaViaConfiguration.Instance.StartExplorer(address.ToString(), out error);
		}

		/// <summary>
		/// Runs on a pool thread, so the window handle is read through the UI thread and passed to
		/// the child in hex with the -e option. Slots 3 to 5 are optional: a missing or empty local
		/// slot defaults to ReadyDropFolder\truncated user id. The hash key is user id plus share;
		/// for example, "u1" with share "docs" hashes "u1docs", the same key StopReadyDrop
		/// rebuilds.
		/// </summary>
		private void StartReadyDropAsync(object address) {
            var handler = InvokeHelper.Invoke(this, () => {
                return this.Handle.ToString("x");
            });

            var lAddress = (List<string>)address;
            var devIP = lAddress[0];
            var netId = lAddress[1];
            var userId = lAddress[2];
            var share = lAddress.Count > 3 ? lAddress[3] : string.Empty;
            var local = lAddress.Count > 4 && !string.IsNullOrEmpty(lAddress[4]) ? lAddress[4] : string.Format("{0}\\{1}", Options.Instance.AppOptions.ReadyDropFolder, userId.TruncateUserID());
            var cmd = lAddress.Count > 5 ? lAddress[5] : null;
            var alias = string.Empty;

            var user = pnlMain.GetUser(userId);
            if (user != null) {
                alias = user.GetFriendlyName();
            }

            string strHashProcess = string.IsNullOrEmpty(share) ? userId : userId + share;
            int mc = strHashProcess.GetHashCode();
            // With a command, the command is followed only by alias, handle and hash. Without one,
            // the device host, port 80, local folder, user name, password, alias, handle and hash
            // are passed. Each free-text value is escaped before being quoted.
            var info = new ProcessStartInfo(Path.Combine(((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).InstallDir, RallaLix.Model.Properties.Settings.Default.RSYNC_NAME),
                !string.IsNullOrEmpty(cmd) ? 
                string.Format("{0} \"-a{1}\" \"-e{2}\" \"-x{3}\"", cmd, EscapeArgument(alias), handler, mc.ToString("x")) :
                string.Format("-h{0} -p80 \"-d{1}\" \"-u{2}\" \"-w{3}\" \"-a{4}\" \"-e{5}\" \"-x{6}\"",
                devIP, EscapeArgument(local), EscapeArgument(ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Name),
                EscapeArgument(ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Password), EscapeArgument(alias), handler, mc.ToString("x"))
            );

            // From here on the alias and user id include the share. They only feed the shortcut
            // names and the stored alias, since the process hash was computed above.
            if (!string.IsNullOrEmpty(share)) {
                alias = string.Format("{0} ({1})", share, alias);
                userId += alias;
            }
			
            // The executable is started directly rather than through the shell.
            info.UseShellExecute = false;

            Configuration.ToConsole("{0}", info.FileName);
            UpdateFavoritesShortCut(devIP, netId, userId, alias, local);
            ((Configuration)ObdaRa.Utils.DalvaViaConfiguration.Instance).StartAndHashProcess(mc, info);
		}

        /// <summary>
        /// Escapes text for placement inside double quotes on a Windows command line. Backslashes
        /// before a quote are doubled plus one to escape the quote, and trailing backslashes are
        /// doubled so the closing quote survives. For example, C:\dir\ becomes C:\dir\\, and a"b
        /// becomes a\"b. Null or empty input yields an empty string.
        /// </summary>
        private static string EscapeArgument(string value) {
            if (string.IsNullOrEmpty(value)) {
                return string.Empty;
            }

            var result = new System.Text.StringBuilder();
            int backslashes = 0;
            foreach (char c in value) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }

                if (c == '"') {
                    result.Append('\\', backslashes * 2 + 1);
                } else {
                    result.Append('\\', backslashes);
                }
                result.Append(c);
                backslashes = 0;
            }
            result.Append('\\', backslashes * 2);
            return result.ToString();
        }

        /// <summary>
        /// Ensures the local folder exists and marks it hidden. It replaces old shortcuts in the
        /// favorites folder and in ReadyDropFolder with new ones under the new alias, then stores
        /// the alias for this user key.
        /// </summary>
        private void UpdateFavoritesShortCut(string ip, string netId, string userId, string newalias, string local) {
            var favPath = Configuration.GetExplorerFavoritesFolder();
            var description = string.Format("Remote path: {0}\\{1}", ip, newalias);
            var shortIconPath = Configuration.GetReadyCloudIconPath();
            var oldalias = DBConnection.Instance.GetAlias(userId);

            if (!Directory.Exists(local)) {
                Directory.CreateDirectory(local);
            }

            var di = new DirectoryInfo(local);
            di.Attributes = di.Attributes | FileAttributes.Hidden;

            // Old shortcuts are deleted only when an alias was stored before and the new alias
            // sorts equal to or after it (culture-sensitive CompareTo). Otherwise the old ones
            // stay alongside the new.
            if (newalias.CompareTo(oldalias) > -1 && !string.IsNullOrEmpty(oldalias)) {
                try {
                    var shortName = Path.Combine(favPath, oldalias);
                    File.Delete(string.Format("{0}.{1}", shortName, "lnk"));

                    shortName = Path.Combine(Options.Instance.AppOptions.ReadyDropFolder, oldalias);
                    File.Delete(string.Format("{0}.{1}", shortName, "lnk"));
                } catch { }
            }
            
            var shortcutPath = GetShortCutPath(favPath, newalias, 0);
            using (var shortcut = new LeafShortcut(local, shortcutPath, shortIconPath, description)) {
                shortcut.CreateShortcut(Settings.Default.READY_CLOUD_SHORTCUT_ICON);
            }

            shortcutPath = GetShortCutPath(Options.Instance.AppOptions.ReadyDropFolder, newalias, 0);
            using (var shortcut = new LeafShortcut(local, shortcutPath, shortIconPath, description)) {
                shortcut.CreateShortcut(Settings.Default.READY_CLOUD_SHORTCUT_ICON);
            }

			DBConnection.Instance.SetAlias(userId, netId, newalias);
        }

        /// <summary>
        /// Returns the first free base path, without the .lnk extension. For example, if Home.lnk
        /// exists it tries Home_1, then Home_2, and so on, recursing once per existing file.
        /// </summary>
        private string GetShortCutPath(string path, string name, int index) {
            string shortcutName = name + ((index > 0) ? "_" + index.ToString() : "");
            var shortcutPath = string.Format("{0}.{1}", Path.Combine(path, shortcutName), "lnk");
            if (File.Exists(shortcutPath)) {
                index++;
                return GetShortCutPath(path, name, index);
            }

            return Path.Combine(path, shortcutName);
        }
        #endregion
    }
}
