using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RallaLix.Model.Properties;
using RallaLix.Model.utils;
using Leaf.Controls.Drawing;
using NorvaLor;

namespace Leaf.WebClient
{
    public class mainform : Form
    {
        private const int notifyIconTextLenght = 100;
        // NotifyIcon.Text takes at most 63 characters: 60 and the ellipsis.
        private const int notifyIconTextMax = 60;
        private const int transparentId = 1357;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MOUSEWHEEL = 0x020A;
        private SysTrayIconContainer stiContainer;
        private ContextForm context;
        private MouseHook mouseHook;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip emergencyMenu;
        private System.Windows.Forms.ToolStripMenuItem emMenuExit;

        public mainform()
        {
            this.InitializeComponent();
            // Icons must be loaded before Initialize, which sets the tray icon from the container.
            this.InitializeIcons();
            this.Initialize();
        }

        void notifyIcon_Click(object sender, EventArgs e)
        {
            // Clicks before the context is ready are ignored.
            if (this.context != null && context.IsReady)
            {
                this.context.Show(true);
            }
        }

        void notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            if (context != null)
            {
                // The Tag is set by ShowBalloon. A null Tag makes ToString throw here.
                context.OnBalloonClicked(((NotifyIcon)sender).Tag.ToString());
            }
        }

        private void context_Exit(object sender, EventArgs e)
        {
            this.Close();
        }

        private void mouseHook_OnMouseHook(object sender, MouseHookEventArgs e)
        {
            try
            {
            if (e.MouseArgs.Button != MouseButtons.None)
            {
                bool inRect = this.context.InDocumentRect(e.MouseArgs.Location);

                // Any button press outside the panel hides it unless it is pinned.
                if (!inRect && !this.context.IsPinned)
                {
                    this.context.Show(false);
                }
            }
            }
            catch
            {

            }
        }

        private void context_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void context_IconChange(object sender, StatusIconChangeEventArgs e)
        {
            int state = Convert.ToInt32(e.StIcon);

            // Stops any running blink first so a pending tick cannot overwrite the new icon; the
            // blink restarts only for Progress.
            this.StopProgress();
            this.UpdateNotifyIcon(state);

            if (state == (int)StatusIconType.Progress)
                this.StartProgress();
        }

        private void context_StatusChange(object sender, StatusChangeEventArgs e)
        {
            this.UpdateNotifyText(e.Text);
        }

        private void context_NotifyChange(object sender, StatusChangeEventArgs e)
        {
            ShowBalloon(e.Type, e.Title, e.Text, e.Context);
        }

        private void context_Loaded(object sender, EventArgs e)
        {
            // The emergency Exit menu is the only tray menu until the context has loaded.
            this.notifyIcon.ContextMenuStrip = null;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Each tick swaps between the Progress and LoggedIn icons, so the tray icon blinks
            // while progress runs.
            if (stiContainer.CurrentId == (int)StatusIconType.Progress)
                UpdateNotifyIcon((int)StatusIconType.LoggedIn);
            else
                UpdateNotifyIcon((int)StatusIconType.Progress);
        }

        private void emMenuExit_Click(object sender, EventArgs e)
        {
            // Stops the HTTP client before closing the form.
            RmHttpClient.Instance.Stop();
            this.Close();
        }

        private void InitializeIcons()
        {
            // Container size is Warning + 1, so icon ids are indexed 0..Warning and Warning must
            // stay the highest id.
            this.stiContainer = new SysTrayIconContainer((int)StatusIconType.Warning + 1);
            this.stiContainer.AddIcon(Tools.GetIconNewSize(NorvaLor.Resources.unlogged, Settings.Default.UNLOGGEDIN_ICON_16), (int)StatusIconType.NotLogged);
            this.stiContainer.AddIcon(Tools.GetIconNewSize(NorvaLor.Resources.progress, Settings.Default.UNLOGGEDIN_ICON_16), (int)StatusIconType.Progress);
            this.stiContainer.AddIcon(Tools.GetIconNewSize(NorvaLor.Resources.logged, Settings.Default.LOGGEDIN_ICON_16), (int)StatusIconType.LoggedIn);
            this.stiContainer.AddIcon(Tools.GetIconNewSize(NorvaLor.Resources.warning, Settings.Default.WARNING_ICON_16), (int)StatusIconType.Warning);
        }

        private void Initialize()
        {
            try
            {
                this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.StandardClick |
                    ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor |
                    ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.OptimizedDoubleBuffer, true);
                this.BackColor = System.Drawing.Color.Transparent;

                this.Icon = NorvaLor.Resources.logged;

                this.Text = NorvaLor.Resources.CLOUD_DEFAULT_CAPTION;

                this.UpdateNotifyIcon((int)StatusIconType.LoggedIn);
            
                this.notifyIcon.Click += new EventHandler(notifyIcon_Click);
                this.notifyIcon.BalloonTipClicked += new EventHandler(notifyIcon_BalloonTipClicked);
                this.emMenuExit.Click += new EventHandler(emMenuExit_Click);

                // The context must exist before its events are wired and before the browser is
                // initialized.
                this.context = new ContextForm();

                this.context.Exit += new EventHandler(context_Exit);
                this.context.VisibleChanged += new EventHandler(context_VisibleChanged);
                this.context.StatusChange += new EventHandler<StatusChangeEventArgs>(context_StatusChange);
                this.context.IconChange += new EventHandler<StatusIconChangeEventArgs>(context_IconChange);
                this.context.NotifyChange += new EventHandler<StatusChangeEventArgs>(context_NotifyChange);
                this.context.Loaded += new EventHandler(context_Loaded);

                this.mouseHook = new MouseHook();
                this.mouseHook.OnMouseHook += new EventHandler<MouseHookEventArgs>(mouseHook_OnMouseHook);

                this.UpdateNotifyText(NorvaLor.Resources.INITIALIZING);
                this.UpdateNotifyIcon((int)StatusIconType.NotLogged);

                this.timer.Tick += new EventHandler(timer_Tick);
                // NOTIFYICON_INTERVAL is scaled by the same constant that limits the tooltip text,
                // e.g. a setting of 5 gives 5 * 100 = 500 ms per blink.
                this.timer.Interval = Settings.Default.NOTIFYICON_INTERVAL * notifyIconTextLenght;

                // Reading Handle creates the window. Its handle is passed to the browser as a hex
                // string and is the target for WM_COPYDATA status messages.
                this.context.InitializeWebBrowser(this.Handle.ToString("x"));
            }
            catch (Exception e)
            {
                // Disposing on failure removes the tray icon before the exception leaves the
                // constructor.
                Dispose(true);
                throw e;
            }
        }

        private void UpdateNotifyIcon(int iState)
        {
            InvokeHelper.Invoke(this, delegate
            {
                this.notifyIcon.Icon = this.stiContainer[iState];
                return null;
            });
        }

        private void UpdateNotifyText(string notify)
        {
            InvokeHelper.Invoke(this, delegate
            {
                // Text longer than 60 characters is cut to its first 60 and given an ellipsis. A
                // null text throws here.
                if (notify.Length > notifyIconTextMax)
                {
                    notifyIcon.Text = string.Format("{0}...", notify.Substring(0, notifyIconTextMax));
                }
                else
                {
                    notifyIcon.Text = notify;
                }
                return null;
            });
        }

        public void ShowBalloon(ToolTipIcon type, string title, string msg, string context)
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, delegate
            {
                // The title is reset on every call, so an empty title shows the default caption.
                // An empty message keeps the previous BalloonTipText.
                notifyIcon.BalloonTipTitle = NorvaLor.Resources.CLOUD_DEFAULT_CAPTION;
                notifyIcon.BalloonTipIcon = type;

                if (!string.IsNullOrEmpty(msg))
                    notifyIcon.BalloonTipText = msg;

                if (!string.IsNullOrEmpty(title))
                    notifyIcon.BalloonTipTitle = title;

                notifyIcon.ShowBalloonTip(Convert.ToInt32(Leaf.WebClient.Properties.Resources.SYSTEM_TRAY_BALLOON_TIMEOUT));

                // The balloon-click handler reads this Tag, so it holds the context of the latest
                // balloon.
                notifyIcon.Tag = context;
                return null;
            });
        }

        private void StartProgress()
        {
            InvokeHelper.Invoke(this, delegate
            {
                this.timer.Start();
                return null;
            });
        }

        private void StopProgress()
        {
            InvokeHelper.Invoke(this, delegate
            {
                this.timer.Stop();
                return null;
            });
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case Constant.WM_COPYDATA:
                    {
                        try
                        {
                            // Copies cbData - 1 bytes and decodes them as UTF-16. A cbData of zero
                            // gives a negative array size and throws; the empty catch then drops
                            // the message.
                            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                            byte[] bytes = new byte[cds.cbData - 1];
                            Marshal.Copy(cds.lpData, bytes, 0, cds.cbData - 1);
                            string capital = Encoding.Unicode.GetString(bytes);

                            // dwData is the status id for both calls. If the context throws, the
                            // configuration is not updated for this message.
                            context.OnStatusChange(cds.dwData.ToInt32(), capital);

                            Configuration.Instance.SetHashedProcessEvent(cds.dwData.ToInt32(), capital);
                        }
                        catch { }
                    }
                    // Returns without base.WndProc, so WM_COPYDATA never reaches default handling.
                    return;
                case WM_LBUTTONDOWN :
                case WM_RBUTTONDOWN :
                case WM_MOUSEWHEEL :
                    // Only mouse messages whose LParam equals transparentId get Result 4; every
                    // mouse message still falls through to base.WndProc.
                    if (m.LParam.ToInt32() == transparentId)
                        m.Result = new IntPtr(4);
                    break;
                default:
                    break;
            }
            base.WndProc(ref m);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The tray icon is disposed even when disposing is false, so it does not stay in the
            // tray after the process ends.
            if (this.notifyIcon != null)
                this.notifyIcon.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainform));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.emergencyMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.emMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.emergencyMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.emergencyMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Initializing...";
            this.notifyIcon.Visible = true;
            // 
            // emergencyMenu
            // 
            this.emergencyMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emMenuExit});
            this.emergencyMenu.Name = "emergencyMenu";
            this.emergencyMenu.Size = new System.Drawing.Size(93, 26);
            // 
            // emMenuExit
            // 
            this.emMenuExit.Name = "emMenuExit";
            this.emMenuExit.Size = new System.Drawing.Size(92, 22);
            this.emMenuExit.Text = "Exit";
            // 
            // mainform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(10, 10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "mainform";
            this.Opacity = 0D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ReadyCloud Client";
            this.emergencyMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]
        static void Main()
        {
            bool mutex_createdNew = false;
            System.Threading.Mutex mutex = null;
            try
            {
                // The named mutex allows one instance. A second instance, or a failure to create
                // the mutex, exits silently.
                mutex = new System.Threading.Mutex(true, Settings.Default.LOCAL_MUTEX_ID, out mutex_createdNew);

                if (!mutex_createdNew)
                {
                    return;
                }
            }
            catch
            {

                return;
            }

            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(UI_ThreadException);

            // Set the unhandled exception mode to force all Windows Forms errors to go through our handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);


            try
            {
                if (Leaf.WebClient.Properties.Settings.Default.ENABLE_CONSOLE)
                    Configuration.ShowConsole();

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Configuration.Initialize(false, true, Settings.Default.CLOUD_CLIENT_NAME_WOEXT, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Settings.Default.AGENT_NAME_WOEXT), Settings.Default.CLOUD_CLIENT_NAME_WOEXT);
                Application.Run(new mainform());
            }
            catch (Exception e)
            {
                Configuration.ToConsole("The program can not start because: {0}", e.Message);
            }
            finally
            {
                // Releasing the mutex in finally lets a new instance start even after a failed
                // startup.
                if (mutex != null)
                    mutex.Close();
                Configuration.Instance.Dispose();
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.ExceptionObject;
                string errorMsg = "An application error occurred. Please contact the adminstrator with the following information:\n\n";

                // Create an EventLog instance and assign its source.
                if (!EventLog.SourceExists(RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT))
                {
                    // Creating an event source usually needs administrative rights. The empty
                    // catch keeps a logging failure from raising again inside the handler.
                    EventLog.CreateEventSource(RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT, "Application");
                }

                EventLog myLog = new EventLog();
                myLog.Source = RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT;
                myLog.WriteEntry(errorMsg + ex.Message + "\n\nStack Trace:\n" + ex.StackTrace);
            }
            catch { }
        }

        static void UI_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.Exception;
                string errorMsg = "An application error occurred. Please contact the adminstrator with the following information:\n\n";

                // Create an EventLog instance and assign its source.
                if (!EventLog.SourceExists(RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT))
                {
                    // Same rule as the non-UI handler: a failure to create the source or write the
                    // entry is swallowed.
                    EventLog.CreateEventSource(RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT, "Application");
                }

                EventLog myLog = new EventLog();
                myLog.Source = RallaLix.Model.Properties.Settings.Default.CLOUD_CLIENT_NAME_WOEXT;
                myLog.WriteEntry(errorMsg + ex.Message + "\n\nStack Trace:\n" + ex.StackTrace);
            }
            catch { }
        }
    }
}
