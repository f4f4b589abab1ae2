/*
 * Shows a borderless, always-on-top form filled by a web view that acts as a pop-up panel near a
 * screen anchor point. InitializeWebBrowser must run first: it starts the local HTTP client,
 * attaches a CloudService script object whose events the form either handles itself (showing,
 * resizing, opening a folder dialog) or re-raises as its own events, and then loads the page.
 * Show, OnStatusChange and OnBalloonClicked pass calls the other way, into the script object. The
 * form hides itself on losing focus unless the script object reports it as pinned, and a point on
 * screen can be tested for a "pinned" element in the page.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Leaf.Controls;
using Leaf.Controls.Utils;
using RallaLix.Model.utils;
using NorvaLor;

#endregion // Using directives

namespace Leaf.WebClient
{
    public class ContextForm : Form
    {
        #region Fields (4) 

        /// <summary>
        /// Gaps in pixels that SetLocation puts between the anchor point and the form, horizontally
        /// and vertically.
        /// </summary>
        private Color backColor = Color.FromArgb(239, 239, 238);
        private const int hpadding=20;
		private const int vpadding=10;
        /// <summary>
        /// Win32 hit-test message and its title-bar result, used by WndProc.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTCAPTION = 0x2;
        /// <summary>
        /// Set once the page finishes loading and read through IsReady; it is never reset.
        /// </summary>
        private bool m_isReady = false;

        // Log off service event handler.
        public event EventHandler Exit;
        public event EventHandler<StatusIconChangeEventArgs> IconChange;
        public event EventHandler<StatusChangeEventArgs> StatusChange;
        public event EventHandler<StatusChangeEventArgs> NotifyChange;
        /// <summary>
        /// Raised after m_isReady is set, so handlers already see IsReady as true.
        /// </summary>
        public event EventHandler Loaded; // Rendering complete

        #endregion // Fields 

        #region Constructors (1) 

        public ContextForm()
        {
            // InitializeComponent must run first, because Initialize reads Height and hooks events
            // on the form it builds.
            InitializeComponent();
            Initialize();
        }

        #endregion // Constructors 

        #region Delegates and Events (5) 

        #region Events (5) 

        void webrender_Closing(object sender, EventArgs e)
        {
            if (Exit != null)
            {
                // Both the web view closing and the script's shutdown request end in the same Exit
                // event, with this form as sender.
                Exit(this, new EventArgs());
            }
        }

        void service_Shutdown(object sender, EventArgs e)
        {
            if (Exit != null)
            {
                Exit(this, new EventArgs());
            }
        }

        void service_VisibleChanged(object sender, VisibleChangeEventArgs e)
        {
            // Lets page script show or hide the panel through the same Show(bool) that outside
            // callers use, so the script object is also told.
            Show(e.IsVisible);
        }

        void service_StatusChange(object sender, StatusChangeEventArgs e)
        {
            // New args are built from the incoming text, so subscribers get a separate object with
            // this form as sender.
            if (StatusChange != null)
                StatusChange(this, new StatusChangeEventArgs(e.Text));
        }

        void service_IconChange(object sender, StatusIconChangeEventArgs e)
        {
            if (IconChange != null)
                IconChange(this, new StatusIconChangeEventArgs(e.StIcon));
        }

        void service_NotifyChange(object sender, StatusChangeEventArgs e)
        {
            // Unlike the two handlers above, this passes the original args object through
            // unchanged.
            if (NotifyChange != null)
                NotifyChange(this, e);
        }

        void webrender_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Set before raising Loaded so that a handler checking IsReady gets true.
            m_isReady = true;

            ICustomDoc cd = (ICustomDoc)webrender.Document.DomDocument;

            if (Loaded != null)
            {
                Loaded(this, new EventArgs());
            }
        }

        void service_WindowSizeChange(object sender, SizeEventArgs e)
        {
            // The new height is passed in because ClientSize has not changed yet. SetLocation
            // still reads the current Width, which this handler does not change.
            SetLocation(e.Height);
            ClientSize = new Size(ClientSize.Width, e.Height);
        }

        void service_OpenSpecialFolder(object sender, OpenSpecialFolderEventArgs e)
        {
            FolderBrowserDialogExt dlg = new FolderBrowserDialogExt();
            dlg.Description = Resources.READY_CLOUD_FOLDER_DLG_DESC;
            dlg.RootFolder = CSIDL.COMPUTERSNEARME; // Custom root directory
            // Uses the folder from the event when it is non-empty; otherwise the dialog starts in
            // My Documents.
            dlg.SelectedPath = !String.IsNullOrEmpty(e.SelectedFolder) ? e.SelectedFolder : Configuration.GetSpecialFolderPath(CSIDL.MYDOCUMENTS);
            dlg.ShowNewFolderButton = false;

            // This cast is outside any try, so it throws if InitializeWebBrowser has not yet set a
            // CloudService as the script object.
            dlg.InvalidDirectories.Add(((CloudService)(webrender.ObjectForScripting)).ReadyDropFolder);

            // Each folder lookup has its own try block, so a folder that cannot be resolved on
            // this machine is skipped without losing the rest.
            try  { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ControlPanelFolder)); }
            catch {}
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.RecycleBinFolder)); }
            catch { }

            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.AdminTools)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.CommonAdminTools)); }
            catch { }

            // Restricted directories
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ConnectionsFolder)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.NetHood)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.NetworkFolder)); }
            catch { }

            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.PrintersFolder)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.PrintHood)); }
            catch { }

            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ProgramFiles)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ProgramFilesX64)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ProgramFilesX86)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ProgramFilesCommon)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ProgramFilesCommonX64)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.ProgramFilesCommonX86)); }
            catch { }

            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.Windows)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.System)); }
            catch { }
            try { dlg.InvalidDirectories.Add(Configuration.GetKnownFolderPath(KnownFolder.SystemX86)); }
            catch { }            
            
            // Cannot select the user profile folder
            try { dlg.NonSelectableDirectories.Add(Configuration.GetSpecialFolderPath(CSIDL.PROFILE)); }
            catch { }

            // Cannot select drive root
            DriveInfo[] alldrives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in alldrives)
            {
                // Each drive root is added separately, so a drive that fails to report its root is
                // skipped and the loop goes on.
                try { dlg.NonSelectableDirectories.Add(drive.RootDirectory.FullName); }
                catch {}
            }

            if ( dlg.ShowDialog() == DialogResult.OK )
            {
                // The choice is written back into the event args only on OK; on cancel the args
                // keep the value they came in with.
                e.SelectedFolder = dlg.SelectedPath;
            }
        }


        #endregion // Events 

        #endregion // Delegates and Events 


        #region Methods (8) 

        // Private Methods (8) 

        private void ContextForm_Deactivate(object sender, EventArgs e)
        {
            // Each loss of focus hides the panel unless IsPinned is true. IsPinned also returns
            // false when the script object is missing or throws.
            if (!IsPinned)
            {
                this.Show(false);
            }
        }

        private void ContextForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // Taking focus on show means a later switch to another window raises Deactivate,
                // which can then hide the panel.
                Activate();
            }
        }

        private void Initialize()
        {
            // Double buffering with all painting in WM_PAINT cuts flicker, and ResizeRedraw
            // repaints the form on every resize.
            SetStyle(ControlStyles.ResizeRedraw
                   | ControlStyles.StandardClick
                   | ControlStyles.UserMouse
                   | ControlStyles.SupportsTransparentBackColor
                   | ControlStyles.StandardDoubleClick
                   | ControlStyles.AllPaintingInWmPaint
                   | ControlStyles.OptimizedDoubleBuffer, true);

            Icon = Resources.logged;
            Text = Resources.CLOUD_DEFAULT_CAPTION;
            SetLocation(Height);
            Deactivate += new EventHandler(ContextForm_Deactivate);
            VisibleChanged += new EventHandler(ContextForm_VisibleChanged);
        }

        private void SetLocation(int height)
        {
            Leaf.Controls.Utils.NotifyWndPosition.Position prs;
            using (NotifyWndPosition nwp = new NotifyWndPosition())
            {
                // The position object is read inside the using block, and only the
                // NotifyWndPosition helper is disposed.
                prs = nwp.GetStartUpCoordinate();    
            }
            
            // When no start-up coordinate is found, the form stays where it is.
            if (prs != null)
            {
                this.SuspendLayout();
                

                switch (prs.AnimationDirection)
                {
                    case FormAnimator.AnimationDirection.Down:
                        // X is taken from Location.Y and Y from Location.X. For example, with
                        // Location X=1040, Y=1800 and a height of 300, Down gives (1820, 730).
                        Location = new Point(prs.Location.Y + hpadding, prs.Location.X - height - vpadding);
                        break;
                    case FormAnimator.AnimationDirection.Left:
                        // Left and Up give the same point: the form sits to the left of the anchor
                        // and ends vpadding above it. Right instead starts the form vpadding below
                        // the anchor.
                        Location = new Point(prs.Location.Y - Width - hpadding, prs.Location.X - height - vpadding);
                        break;
                    case FormAnimator.AnimationDirection.Right:
                        Location = new Point(prs.Location.Y - Width - hpadding, prs.Location.X + vpadding);
                        break;
                    case FormAnimator.AnimationDirection.Up:
                        Location = new Point(prs.Location.Y - Width - hpadding, prs.Location.X - height - vpadding);
                        break;
                
                }
                
                this.ResumeLayout(false);
            }

            
        }

        private bool GetPinState(mshtml.IHTMLElement el)
        {
            // A DBNull result is taken as "attribute absent", so any other value, even an empty
            // one, counts as pinned.
            if (el != null && !(el.getAttribute("pinned", 0) is DBNull))
            {
                return true;
            }

            if (el == null)
            {
                return false;
            }

            // Climbs the parent chain until it finds a "pinned" attribute or runs past the root,
            // where parentElement gives null.
            return GetPinState(el.parentElement);
        }

        public void InitializeWebBrowser(string context)
        {
            // Both a failed start and an empty port throw the same exception, so the form is left
            // with no script object and no page.
            if (RmHttpClient.Instance.Start())
            {
                string port = RmHttpClient.Instance.HttpPort;
                if (String.IsNullOrEmpty(port))
                {
                    throw new Exception ("HTTP/HTTPS service is not available.");
                }

                // Instantiate script object
                string leafWebSvr = string.Format("http://localhost:{0}/", port);
                // The script object gets the local server's base address plus the caller's context
                // string.
                CloudService cs = new CloudService(leafWebSvr, context);
                cs.Shutdown        += new ClosingEventHandler(service_Shutdown);
                cs.VisibleChange   += new EventHandler<VisibleChangeEventArgs>(service_VisibleChanged);
                cs.IconChange      += new EventHandler<StatusIconChangeEventArgs>(service_IconChange);
                cs.StatusChange    += new EventHandler<StatusChangeEventArgs>(service_StatusChange);
                cs.NotifyChange    += new EventHandler<StatusChangeEventArgs>(service_NotifyChange);
                cs.WindowSizeChange += new EventHandler<SizeEventArgs>(service_WindowSizeChange);
                cs.OpenSpecialFolder += new EventHandler<OpenSpecialFolderEventArgs>(service_OpenSpecialFolder);
                // The script object is set before Url, so the page can reach it as soon as it
                // loads.
                webrender.ObjectForScripting = cs;

               
                webrender.ScriptErrorsSuppressed = true;
                webrender.IsWebBrowserContextMenuEnabled = false;
                webrender.AllowWebBrowserDrop = false;

                webrender.Closing += new ClosingEventHandler(webrender_Closing);
                webrender.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webrender_DocumentCompleted);

                // GetCallingAssembly is the assembly of this method's caller, so the page is
                // resolved next to that assembly's file.
                FileInfo fi = new FileInfo(Assembly.GetCallingAssembly().Location);
                string isf = fi.DirectoryName;

                webrender.Url = new Uri(Path.Combine(isf, Properties.Settings.Default.INDEX_HTML), UriKind.RelativeOrAbsolute);
            }
            else
            {
                throw new Exception("HTTP/HTTPS service is not available.");
            }
        }
		
		/// <summary>
		/// Test if the window is pinned
		/// </summary>
        public bool IsPinned
        {
            get
            {
                try
                {
                    // True if either flag is set. A null script object makes the property access
                    // throw, and the catch then returns false.
                    if (((CloudService)webrender.ObjectForScripting).IsContextWndAllowed
                        || ((CloudService)webrender.ObjectForScripting).IsPinned)
                    {
                        return true;
                    }

                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }
        
        public bool InDocumentRect(Point screenP)
        {
            try
            {
                mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)webrender.Document.DomDocument;
                // The web view fills the form from (0,0), so client coordinates are passed
                // straight to elementFromPoint.
                Point clientP = this.PointToClient(screenP);
                // Any failure, such as no document yet, returns false rather than throwing to the
                // caller.
                return GetPinState(doc.elementFromPoint(clientP.X, clientP.Y));
            }
            catch
            {
                return false;
            }
        }

        public void Show(bool show)
        {
            if (show)
            {
                // The form is moved before it is shown, so it appears at the current anchor with
                // its current height.
                SetLocation(this.Height);

                if (webrender.ObjectForScripting != null)
                {
                    ((CloudService)webrender.ObjectForScripting).ShowWindow();
                }

#pragma warning disable S4590 // Disable Sonarcloud
                // base.Show() is called because Show() with no arguments on this class would
                // resolve to the Form method anyway; the bool overload exists to wrap it.
                base.Show();
#pragma warning restore S4590
            }
            else
            {
                if (webrender.ObjectForScripting != null)
                {
                    ((CloudService)webrender.ObjectForScripting).HideWindow();
                }
                // The script object is told before the form hides. With no script object the form
                // still hides.
                Hide();
            }
        }

        /// <summary>
        /// Set directly into the script
        /// </summary>
        public void OnStatusChange(int key, string status)
        {
            // Before InitializeWebBrowser has run, the status update is dropped without error.
            if (webrender.ObjectForScripting != null)
            {
                ((CloudService)webrender.ObjectForScripting).StatusChanged(key, status);
            }
        }

        /// <summary>
        /// Balloon clicked handler
        /// </summary>
        public void OnBalloonClicked(string context)
        {
            // As with OnStatusChange, the click is dropped when no script object is set.
            if (webrender.ObjectForScripting != null)
            {
                ((CloudService)webrender.ObjectForScripting).BalloonClicked(context);
            }
        }

        #endregion // Methods 


        #region Properties (1) 

        /// <summary>
        /// Determines if rendering is complete
        /// </summary>
        public bool IsReady
        {
            get { return m_isReady; }
        }

        #endregion // Properties 

        #region Methods Override(2)

        protected override void WndProc(ref Message m)
        {
#pragma warning disable S3011
            int msg = m.Msg;
#pragma warning restore S3011

            switch (msg)
            {
                case WM_NCHITTEST:
                    // Answering every hit test as caption lets the user drag the borderless form.
                    // Every other message goes to the base handler.
                    m.Result = new IntPtr(HTCAPTION);
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is never assigned in InitializeComponent, so it stays null unless set
                // elsewhere, and the check keeps Dispose from throwing.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #endregion // Methods Override

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The web view hosting the page. Its ObjectForScripting is cast to CloudService throughout
        /// the form.
        /// </summary>
        private WebRender webrender;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.webrender = new Leaf.WebClient.WebRender();
            this.SuspendLayout();
            // 
            // webrender
            // 
            this.webrender.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webrender.IsWebBrowserContextMenuEnabled = false;
            this.webrender.Location = new System.Drawing.Point(0, 0);
            this.webrender.Margin = new System.Windows.Forms.Padding(0);
            this.webrender.MinimumSize = new System.Drawing.Size(20, 0);
            this.webrender.Name = "webrender";
            this.webrender.Size = new System.Drawing.Size(400, 0);
            this.webrender.TabIndex = 0;
            // 
            // ContextForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(364, 0);
            this.Controls.Add(this.webrender);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ContextForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ReadyCloud Client";
            this.TopMost = true;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }


        #endregion
    }
}
