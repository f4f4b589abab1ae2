/*
 * Runs a two-page sign-up dialog: the first tab page collects names, user ID, password (twice) and
 * email, and the second shows progress while a registration web service is called. Next on the
 * entry page validates each box in order and, on success, switches to the progress page, which
 * builds User and Contact records and hands them to a delegate running on a pool thread. The
 * worker's RegState result is marshalled back to the UI thread. There the dialog either stores the
 * credentials, returns to the entry page or offers a connection error window. While the worker
 * runs, the isAliveThread flag blocks every way of closing the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Web.Services.Protocols;
using Leaf.Controls;
using Leaf.Controls.Utils;
using ObdaRa.Utils;
using RallaLix.IxsaLia;
using RallaLix.Model.utils;
using System.Net;
using static RallaLix.LeafClientApp;
using RallaLix.UI.Utils;
using RallaLix.Model.utils.UI;

namespace client.ui
{
    /// <summary>
    /// This is a registration dialog for entering and registering user infos.
    /// </summary>
    public class RegistrationForm : BaseDialog
    {
        /// <summary>This delegate to process any task for registering user.</summary>
        public delegate object TaskDelegate(object state);

        /// <summary>This delegate to process any action for synchronous result.</summary>
        public delegate void ResultDelegate(object result);

        #region || Member Variables ||

        // The current registration page.
        private RegistrationPage regPage = RegistrationPage.Entry;

        // The state that indicates user registration state.
        private RegState regState = RegState.None;

        // The task thread state.
        private bool isAliveThread = false;

        // The userId and password for registering user.
        private string userId = String.Empty;
        /// <summary>
        /// Both stay empty until a Complete result, then hold the box texts as typed.
        /// </summary>
        private string password = String.Empty;

        private System.Windows.Forms.Button btnBack;
        /// <summary>
        /// Hosts the entry and progress pages. InitializeComponent shrinks its headers to 1 pixel
        /// in fixed size mode, so pages change only through SelectedTab.
        /// </summary>
        private RallaLix.Model.utils.UI.TabControlExt tcRegister;
        private System.Windows.Forms.TabPage tpEntry;
        private System.Windows.Forms.TextBox tbReEnterPassword;
        private System.Windows.Forms.Label lblReEnterPassword;
        private System.Windows.Forms.Label lblFirstName;
        private System.Windows.Forms.TextBox tbFirstName;
        private System.Windows.Forms.TextBox tbLastName;
        private System.Windows.Forms.TextBox tbUserName;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.TextBox tbEmail;
        private System.Windows.Forms.Label lblLastName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TabPage tpRegister;
        /// <summary>
        /// Runs from 1 to 5 in steps of 2: reset to 1 on the entry page, stepped to 3 when the
        /// worker starts, set to 5 when the result arrives.
        /// </summary>
        private System.Windows.Forms.ProgressBar pbarRegistering;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lblExplain;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblRegistering;
        
        #endregion

        #region || Constructor & Member Function ||

        /// <summary>
        /// InitializeComponent must run first because LoadResources and SetToolTip write to the
        /// controls it creates.
        /// </summary>
        public RegistrationForm()
        {
            InitializeComponent();
            LoadResources();
            SetToolTip();
        }
        
        //---
        // Implements to handle X button messages.
        //---
        protected override void WndProc(ref Message m)
        {
            // WM_SYSCOMMAND carries a system menu command in wParam, and SC_CLOSE is the command
            // sent by the title-bar close box or Alt+F4.
            const int WM_SYSCOMMAND=0x112;
            const int SC_CLOSE=0xF060;

            // The low four bits of wParam are masked off before the command is compared.
            if( m.Msg == WM_SYSCOMMAND && ((int)m.WParam & 0xFFF0) == SC_CLOSE )
            {
                // Returning without calling base drops the close request while the worker runs.
                // Otherwise DialogResult is already set and the message goes on so the form closes
                // normally.
                if( VrfyCancelButtonClick() )
                    return;
            }

            // Forward to wrapped window
            base.WndProc(ref m);
        }
        
        //---
        // Cancel the dialog on the escape key.
        //---
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Escape takes the same guarded path as Cancel, so it cannot close the dialog during
            // registration.
            if( e.KeyChar == (char)Keys.Escape )
            {
                OnClickCancel();
            }
        }

        //---
        // Clean up any resources being used.
        //---
        protected override void Dispose(bool disposing)
        {
            // Detaches the Back handler attached in InitializeComponent before the base class
            // releases the controls.
            btnBack.Click -= new EventHandler(btnBack_Click);			
            base.Dispose(disposing);
        }
        
        //---
        // Initialize the controls.
        //---
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnBack = new System.Windows.Forms.Button();
            this.tcRegister = new RallaLix.Model.utils.UI.TabControlExt();
            this.tpEntry = new System.Windows.Forms.TabPage();
            this.lblExplain = new System.Windows.Forms.Label();
            this.tbReEnterPassword = new System.Windows.Forms.TextBox();
            this.lblReEnterPassword = new System.Windows.Forms.Label();
            this.lblFirstName = new System.Windows.Forms.Label();
            this.tbFirstName = new System.Windows.Forms.TextBox();
            this.tbLastName = new System.Windows.Forms.TextBox();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbEmail = new System.Windows.Forms.TextBox();
            this.lblLastName = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.tpRegister = new System.Windows.Forms.TabPage();
            this.pbarRegistering = new System.Windows.Forms.ProgressBar();
            this.lblRegistering = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpBxMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).BeginInit();
            this.pnlMain.SuspendLayout();
            this.tcRegister.SuspendLayout();
            this.tpEntry.SuspendLayout();
            this.tpRegister.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.TabIndex = 7;
            // 
            // btnNext
            // 
            this.btnNext.TabIndex = 6;
            this.btnNext.Text = "&Next >>";
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.tcRegister);
            // 
            // btnBack
            // 
            this.btnBack.Enabled = false;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnBack.Location = new System.Drawing.Point(208, 276);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(63, 20);
            this.btnBack.TabIndex = 5;
            this.btnBack.Text = "<< &Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // tcRegister
            // 
            this.tcRegister.Appearance = System.Windows.Forms.TabAppearance.Buttons;
            this.tcRegister.Controls.Add(this.tpEntry);
            this.tcRegister.Controls.Add(this.tpRegister);
            this.tcRegister.Dock = System.Windows.Forms.DockStyle.Right;
            this.tcRegister.ItemSize = new System.Drawing.Size(0, 1);
            this.tcRegister.Location = new System.Drawing.Point(0, 0);
            this.tcRegister.Name = "tcRegister";
            this.tcRegister.SelectedIndex = 0;
            this.tcRegister.Size = new System.Drawing.Size(359, 260);
            this.tcRegister.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tcRegister.TabIndex = 10;
            // 
            // tpEntry
            // 
            this.tpEntry.Controls.Add(this.lblExplain);
            this.tpEntry.Controls.Add(this.tbReEnterPassword);
            this.tpEntry.Controls.Add(this.lblReEnterPassword);
            this.tpEntry.Controls.Add(this.lblFirstName);
            this.tpEntry.Controls.Add(this.tbFirstName);
            this.tpEntry.Controls.Add(this.tbLastName);
            this.tpEntry.Controls.Add(this.tbUserName);
            this.tpEntry.Controls.Add(this.tbPassword);
            this.tpEntry.Controls.Add(this.tbEmail);
            this.tpEntry.Controls.Add(this.lblLastName);
            this.tpEntry.Controls.Add(this.lblUserName);
            this.tpEntry.Controls.Add(this.lblPassword);
            this.tpEntry.Controls.Add(this.lblEmail);
            this.tpEntry.Location = new System.Drawing.Point(4, 5);
            this.tpEntry.Name = "tpEntry";
            this.tpEntry.Size = new System.Drawing.Size(351, 251);
            this.tpEntry.TabIndex = 0;
            this.tpEntry.Text = "tabPage1";
            // 
            // lblExplain
            // 
            this.lblExplain.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblExplain.Location = new System.Drawing.Point(116, 116);
            this.lblExplain.Name = "lblExplain";
            this.lblExplain.Size = new System.Drawing.Size(203, 16);
            this.lblExplain.TabIndex = 16;
            this.lblExplain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbReEnterPassword
            // 
            this.tbReEnterPassword.Location = new System.Drawing.Point(116, 164);
            this.tbReEnterPassword.MaxLength = 250;
            this.tbReEnterPassword.Name = "tbReEnterPassword";
            this.tbReEnterPassword.PasswordChar = '*';
            this.tbReEnterPassword.Size = new System.Drawing.Size(203, 20);
            this.tbReEnterPassword.TabIndex = 13;
            this.tbReEnterPassword.Tag = "Re-enter Password";
            // 
            // lblReEnterPassword
            // 
            this.lblReEnterPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblReEnterPassword.Location = new System.Drawing.Point(12, 168);
            this.lblReEnterPassword.Name = "lblReEnterPassword";
            this.lblReEnterPassword.Size = new System.Drawing.Size(98, 16);
            this.lblReEnterPassword.TabIndex = 15;
            this.lblReEnterPassword.Text = "Re-enter Password:";
            this.lblReEnterPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFirstName
            // 
            this.lblFirstName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblFirstName.Location = new System.Drawing.Point(12, 40);
            this.lblFirstName.Name = "lblFirstName";
            this.lblFirstName.Size = new System.Drawing.Size(98, 16);
            this.lblFirstName.TabIndex = 9;
            this.lblFirstName.Text = "First Name:";
            this.lblFirstName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbFirstName
            // 
            this.tbFirstName.Location = new System.Drawing.Point(116, 36);
            this.tbFirstName.MaxLength = 30;
            this.tbFirstName.Name = "tbFirstName";
            this.tbFirstName.Size = new System.Drawing.Size(203, 20);
            this.tbFirstName.TabIndex = 9;
            this.tbFirstName.Tag = "First Name";
            // 
            // tbLastName
            // 
            this.tbLastName.Location = new System.Drawing.Point(116, 64);
            this.tbLastName.MaxLength = 30;
            this.tbLastName.Name = "tbLastName";
            this.tbLastName.Size = new System.Drawing.Size(203, 20);
            this.tbLastName.TabIndex = 10;
            this.tbLastName.Tag = "Last Name";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(116, 92);
            this.tbUserName.MaxLength = 15;
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(203, 20);
            this.tbUserName.TabIndex = 11;
            this.tbUserName.Tag = "User ID";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(116, 136);
            this.tbPassword.MaxLength = 250;
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(203, 20);
            this.tbPassword.TabIndex = 12;
            this.tbPassword.Tag = "Password";
            // 
            // tbEmail
            // 
            this.tbEmail.Location = new System.Drawing.Point(116, 192);
            this.tbEmail.MaxLength = 250;
            this.tbEmail.Name = "tbEmail";
            this.tbEmail.Size = new System.Drawing.Size(203, 20);
            this.tbEmail.TabIndex = 14;
            this.tbEmail.Tag = "Email";
            // 
            // lblLastName
            // 
            this.lblLastName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblLastName.Location = new System.Drawing.Point(12, 68);
            this.lblLastName.Name = "lblLastName";
            this.lblLastName.Size = new System.Drawing.Size(98, 16);
            this.lblLastName.TabIndex = 8;
            this.lblLastName.Text = "Last Name:";
            this.lblLastName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUserName
            // 
            this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblUserName.Location = new System.Drawing.Point(12, 96);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(98, 16);
            this.lblUserName.TabIndex = 11;
            this.lblUserName.Text = "User ID:";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPassword
            // 
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPassword.Location = new System.Drawing.Point(12, 140);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(98, 16);
            this.lblPassword.TabIndex = 7;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEmail
            // 
            this.lblEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblEmail.Location = new System.Drawing.Point(12, 196);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(98, 16);
            this.lblEmail.TabIndex = 6;
            this.lblEmail.Text = "Email:";
            this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpRegister
            // 
            this.tpRegister.Controls.Add(this.pbarRegistering);
            this.tpRegister.Controls.Add(this.lblRegistering);
            this.tpRegister.Location = new System.Drawing.Point(4, 5);
            this.tpRegister.Name = "tpRegister";
            this.tpRegister.Size = new System.Drawing.Size(331, 252);
            this.tpRegister.TabIndex = 1;
            this.tpRegister.Text = "tabPage1";
            this.tpRegister.Visible = false;
            // 
            // pbarRegistering
            // 
            this.pbarRegistering.Location = new System.Drawing.Point(35, 88);
            this.pbarRegistering.Maximum = 5;
            this.pbarRegistering.Minimum = 1;
            this.pbarRegistering.Name = "pbarRegistering";
            this.pbarRegistering.Size = new System.Drawing.Size(264, 20);
            this.pbarRegistering.Step = 2;
            this.pbarRegistering.TabIndex = 1;
            this.pbarRegistering.Value = 1;
            // 
            // lblRegistering
            // 
            this.lblRegistering.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblRegistering.Location = new System.Drawing.Point(34, 36);
            this.lblRegistering.Name = "lblRegistering";
            this.lblRegistering.Size = new System.Drawing.Size(274, 40);
            this.lblRegistering.TabIndex = 0;
            this.lblRegistering.Text = "Registering user...";
            this.lblRegistering.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // RegistrationForm
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 306);
            this.Controls.Add(this.btnBack);
            this.Name = "RegistrationForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.btnNext, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.grpBxMain, 0);
            this.grpBxMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).EndInit();
            this.pnlMain.ResumeLayout(false);
            this.tcRegister.ResumeLayout(false);
            this.tpEntry.ResumeLayout(false);
            this.tpEntry.PerformLayout();
            this.tpRegister.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region || Property ||
       
        public string UserId
        {
            get { return this.userId; }
        }

        public string Password
        {
            get { return this.password; }
        }

        /// <summary>
        /// Reports the last worker result, or None if no result has arrived.
        /// </summary>
        public RegState RegistrationState
        {
            get { return this.regState; }
        }
        #endregion



        #region || Event & Control Events & Delegates ||

        /// <summary>
        /// On the entry page it advances only when ValidateInput passes. On the progress page it
        /// closes only after a Complete result and otherwise does nothing.
        /// </summary>
        protected override void OnClickOk()
        {
            if( this.regPage == RegistrationPage.Entry )
            {
                if( ValidateInput() )
                {
                    UpdateTabPage(RegistrationPage.Register);
                }
            }
            else
            {
                if( this.regState == RegState.Complete )
                {
                    OnClickCancel();
                }
            }
        }

        /// <summary>
        /// Going back to the entry page also resets the progress bar and button states.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            UpdateTabPage(RegistrationPage.Entry);
        }

        /// <summary>
        /// Cancel, Escape and Finish all end here. VrfyCancelButtonClick has already chosen the
        /// DialogResult before Close runs.
        /// </summary>
        protected override void OnClickCancel()
        {
            if( VrfyCancelButtonClick() )
                return;

            this.Close();
        }

        //---
        // Update the form input text box.
        //---
        protected override void OnLoad()
        {
            base.OnLoad();
            // Focus starts on First Name, the first box ValidateInput checks.
            this.tbFirstName.Select();
        }

        protected override void OnClosed()
        {
            // Component.Dispose calls the Dispose(bool) override above, so the Back handler is
            // detached once the window closes.
            base.Dispose();
        }

        //---
        // Implement to register tool tip to the controls.
        //---
        private void SetToolTip()
        {
            // The three name and ID boxes share one tooltip text, and both password boxes share
            // another.
            toolTip.SetToolTip(tbFirstName, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_USERNAME);
            toolTip.SetToolTip(tbLastName, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_USERNAME);
            toolTip.SetToolTip(tbUserName, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_USERNAME);
            toolTip.SetToolTip(tbPassword, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_PASSWORD_EXPLANATION);
            toolTip.SetToolTip(tbReEnterPassword, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_PASSWORD_EXPLANATION);
            toolTip.SetToolTip(tbEmail, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_EMAIL_EXPLANATION);
        }

        //---
        // Implement to process the cancel button event from any source.
        //---
        private bool VrfyCancelButtonClick()
        {
            // A true result means "block the close"; callers then return without closing.
            if( this.isAliveThread )
                return true;

            // Leaving from the entry page gives Cancel. From the progress page it gives OK, also
            // after a connection error, so RegistrationState tells the real outcome.
            if( this.regPage == RegistrationPage.Entry )
                this.DialogResult = DialogResult.Cancel;
            else
                this.DialogResult = DialogResult.OK;

            return false;
        }

        //---
        // Implement to update user interface into the new page state.
        //---
        private void UpdateTabPage(RegistrationPage newPage)
        {
            // An unknown page throws before any field changes, and regPage is assigned only after
            // the switch succeeds.
            switch( newPage )
            {
                // Initialiize the entry input fields.
                case RegistrationPage.Entry:
                    this.pbarRegistering.Value = this.pbarRegistering.Minimum;
                    this.Text = string.Format("{0} {1} {2}", Configuration.AppDescription, NorvaLor.Properties.Settings.Default.COLON, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REGISTRATION);
                    this.tcRegister.SelectedTab = this.tpEntry;
					this.btnNext.Text = NorvaLor.Properties.Settings.Default.BTNNEXT;
                    // Back is disabled; Next and Cancel are enabled.
                    EnableButton(false, true, true);
                    break;

                // Launch the registration for creating member on server.
                case RegistrationPage.Register:
                    this.lblRegistering.Text = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REGISTERING_USER_PRGRS;
                    this.Text = string.Format("{0} {1} {2}", Configuration.AppDescription, NorvaLor.Properties.Settings.Default.COLON, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REGISTERING);
				    this.tcRegister.SelectedTab = this.tpRegister;
					this.btnNext.Text = NorvaLor.Properties.Settings.Default.BTNFINISH;
                    // RegisterUser returns as soon as the worker starts. The worker's result
                    // reaches this thread through Invoke, which cannot run RegistrationComplete
                    // until this method returns. So disabling all three buttons here always
                    // happens before RegistrationComplete enables the right ones.
                    RegisterUser();
                    EnableButton(false, false, false);
                    break;

                default:
                    throw new IndexOutOfRangeException( "Invalid registration page state" );
            }

            this.regPage = newPage;
        }

        //---
        // This is the subroutine to register user infos.
        //---
        private void RegisterUser()
        {
            // Set before the worker starts, so any close attempt until the result arrives is
            // refused.
            this.isAliveThread = true; 
            try
            {
                // Creating user account information and requesting result for registering user.
                RallaLix.IxsaLia.User userInfo = new RallaLix.IxsaLia.User();
                // The same trimmed user name goes into both records. The password field holds
                // Crypt.GetHash_SHA1 of the typed text, not the text itself.
                userInfo.username = this.tbUserName.Text.Trim();
                userInfo.password = Crypt.GetHash_SHA1( this.tbPassword.Text );
                userInfo.type = 0;

                RallaLix.IxsaLia.Contact contactInfo = new RallaLix.IxsaLia.Contact();
                contactInfo.username = this.tbUserName.Text.Trim();
                contactInfo.fname = this.tbFirstName.Text.Trim();
                contactInfo.lname = this.tbLastName.Text.Trim();
                contactInfo.email = this.tbEmail.Text.Trim();
                contactInfo.type = 0;

                // Both records are bundled because the task delegate takes a single state object.
                MemberContainer memberInfo = new MemberContainer(userInfo, contactInfo);

                TaskDelegate task = new TaskDelegate(this.StartRegistration);
                task.BeginInvoke(memberInfo, new AsyncCallback(this.Ready), task);
            }
            catch(ThreadAbortException) {}
            catch(Exception) {}

            // Steps the bar from 1 to 3 on the UI thread right after the worker is started.
            UpdateProgressBar(false);
        }

        /// <summary>
        /// Runs on a pool thread and touches no controls. Every path ends in a boxed RegState
        /// rather than an exception, so Ready always gets a value.
        /// </summary>
        private object StartRegistration(object state)
        {
            MemberContainer memberInfo = (MemberContainer)state;
            RallaLix.IxsaLia.CalmeTroRegWebServiceService regSvc = new RallaLix.IxsaLia.CalmeTroRegWebServiceService();
            RegState regResult = RegState.None;
            try
            {
                //---
                // Use the web proxy, and the peer network registration URL if the p2p configuration succeeds.
                //---
                regSvc.Proxy = Options.Instance.ProxyOptions.WebProxy;
                // When ConfigReg returns zero or more, the peer network registration URL replaces
                // the proxy class's URL. Otherwise the service keeps the URL it was created with.
                if(  P2PManager.P2PNetwork.ConfigReg(Options.Instance.ProxyOptions.WebProxy) >= 0 ){
					regSvc.Url = P2PManager.P2PNetwork.getPeerNetworkRegURL();
                }
                
                // Request registering user with userInfo and contactInfo.
                // If does't respose from server, then second registerUserByUsername is to be worked.
                try{
                    // Any exception from registerUser triggers the registerUserByUsername call, so
                    // only a failure of that second call reaches the outer handlers.
                    regSvc.registerUser(memberInfo.UserInfo, memberInfo.ContactInfo);
                }catch(System.Exception){
                    regSvc.registerUserByUsername(memberInfo.UserInfo.username, memberInfo.UserInfo.password, memberInfo.UserInfo, memberInfo.ContactInfo);
                }
                
                // Reached only when one of the two calls returned without throwing.
                regResult = RegState.Complete;
            }
            catch(SoapException e)
            {
                // A SOAP fault returned by the server maps to ServerError. Any other exception,
                // such as a network failure, maps to ConnectError.
                regResult = RegState.ServerError;
                Configuration.ToConsole("When registering was error  - {0}.", e.Message );
            }
            catch(Exception e)
            {
                regResult = RegState.ConnectError;
                Configuration.ToConsole("When registering was error  - {0}.", e.Message );
            }

            return regResult;
        }

        /// <summary>
        /// Called on the worker's thread. EndInvoke yields the RegState, and Invoke runs
        /// RegistrationComplete on the thread that owns the controls, waiting until it finishes.
        /// </summary>
        private void Ready(IAsyncResult ar)
        {
            try
            {
                TaskDelegate task = (TaskDelegate)ar.AsyncState;
                RegState regResult = (RegState)task.EndInvoke(ar);

                this.Invoke(new ResultDelegate( RegistrationComplete ), new object[] { regResult });
            }
            catch(ThreadAbortException) {}
            catch(Exception) {}
        }

        //---
        // React a registration complete command to any case.
        //---
        private void RegistrationComplete(object result)
        {
            regState = (RegState)result;

            // Clearing the flag first lets the dialog close again, whatever the result.
            this.isAliveThread = false;
            // The bar fills to 5 for every outcome, errors included.
            this.UpdateProgressBar(true);
            if( regState == RegState.Complete )
            {
                this.lblRegistering.Text = NorvaLor.Properties.Settings.Default.REGISTRATION_COMPLETE_TEXT;

				this.userId = this.tbUserName.Text;
				this.password = this.tbPassword.Text;                    
                    
                // The box texts, not the trimmed name or hashed password sent to the server, are
                // stored and passed to DBConnection.
                DBConnection.Instance.SetUser(userId, password);
				// Only Next, now labeled Finish, stays enabled. OnClickOk then closes through
				// OnClickCancel with DialogResult OK.
				EnableButton(false, true, false);
            }
            else if( regState == RegState.ServerError )
            {
                // The user ID and both passwords are cleared, while names and email are kept.
                // Returning to the entry page resets the bar and enables Next and Cancel.
                this.tbUserName.Text = String.Empty;
                this.tbPassword.Text = String.Empty;
                this.tbReEnterPassword.Text = String.Empty;
                this.lblRegistering.Text = NorvaLor.Properties.Settings.Default.REGISTRATION_ERROR_TEXT;

                new SafetyWindowShower<MessageForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.DEFAULT_CAPTION, NorvaLor.Properties.Settings.Default.REGISTRATION_ERROR_MESSAGE );
                UpdateTabPage(RegistrationPage.Entry);
            }
            else if( regState == RegState.ConnectError )
            {
                this.lblRegistering.Text = NorvaLor.Properties.Settings.Default.REGISTRATION_CONNECTERROR_TEXT;
                IDialogResultExt dlgInst = new SafetyWindowShower<ConnectionErrorForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.CONNECTION_ERROR_CAPTION, NorvaLor.Properties.Settings.Default.NET_CONNECTION_ERROR);
                // OK on the connection error window closes this dialog directly. Any other answer
                // leaves only Cancel enabled.
                if(dlgInst.DialogResult == DialogResult.OK)
                {
                    this.Close();
                }
                else
                {
                    EnableButton(false, false, true);
                }
            }
        }

        //---
        // This is verification for inputing data to text box.
        //---
        private bool ValidateInput()
        {
            // The && chain stops at the first failing box, so only one message is shown and focus
            // lands on that box.
            bool result = ValidateTextBox(this.tbFirstName, NorvaLor.Properties.Settings.Default.ERR_TB_FIRSTNAME);
            result = result && ValidateTextBox(this.tbLastName, NorvaLor.Properties.Settings.Default.ERR_TB_LASTNAME);
            result = result && ValidateTextBox(this.tbUserName, NorvaLor.Properties.Settings.Default.ERR_TB_USERNAME);
            result = result && ValidateTextBox(this.tbPassword, NorvaLor.Properties.Settings.Default.ERR_TB_PASSWORD);
            result = result && ValidateTextBox(this.tbReEnterPassword, NorvaLor.Properties.Settings.Default.ERR_TB_REENTERPASSWORD);
            result = result && ValidateTextBox(this.tbEmail, NorvaLor.Properties.Settings.Default.ERR_TB_EMAIL);

            return result;
        }

        //---
        // Implement to check validation for the text.
        //---
        private bool ValidateTextBox(TextBox tb, string errMsg)
        {
            // An empty box fails only when an error message is given for it. With an empty errMsg,
            // the empty text goes on to the format checks below.
            if( (StringUtils.IsEmpty(tb.Text) == true) && (String.Empty.Equals(errMsg) == false) )
            {
                new SafetyWindowShower<MessageForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.MSGBOX_CAPTION_VALIDATE, errMsg);
                tb.Select();

                return false;
            }
            else
            {
                // Boxes are recognised by Name. The Tag set in LoadResources fills the field name
                // into each format message.
                if( tb.Name == this.tbFirstName.Name || tb.Name == this.tbLastName.Name || tb.Name == this.tbUserName.Name )
                {
                    if( StringUtils.VerifyUserName(tb.Text) == false )
                    {
                        new SafetyWindowShower<MessageForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.MSGBOX_CAPTION_VALIDATE, String.Format(NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_ERR_USER_FORMAT, tb.Tag.ToString()) );
                        // A box that fails a format check is cleared and focused so the user
                        // retypes it.
                        tb.Text = String.Empty;
                        tb.Select();

                        return false;
                    }
                }

                if( tb.Name == this.tbPassword.Name || tb.Name == this.tbReEnterPassword.Name )
                {
                    if( StringUtils.VerifyPassword(tb.Text) == false )
                    {
                        new SafetyWindowShower<MessageForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.MSGBOX_CAPTION_VALIDATE, String.Format(NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_ERR_PASSWORD_FORMAT, tb.Tag.ToString()) );
                        tb.Text = String.Empty;
                        tb.Select();

                        return false;
                    }
                }

                if( tb.Name == this.tbEmail.Name )
                {
                    if( StringUtils.VerifyEmail(tb.Text) == false )
                    {
                        new SafetyWindowShower<MessageForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.MSGBOX_CAPTION_VALIDATE, String.Format(NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_ERR_EMAIL_FORMAT, tb.Tag.ToString()) );
                        tb.Text = String.Empty;
                        tb.Select();

                        return false;
                    }
                }

                // The match check runs only for the re-entered box, after its own format check.
                // For example, if the two boxes hold different values that both pass
                // VerifyPassword, both are cleared and focus goes to Password.
                if( tb.Name == this.tbReEnterPassword.Name )
                {
                    if( this.tbReEnterPassword.Text != this.tbPassword.Text )
                    {
                        new SafetyWindowShower<MessageForm>().Show(this, TypeIcon.Stop, NorvaLor.Properties.Settings.Default.MSGBOX_CAPTION_VALIDATE, NorvaLor.Properties.Settings.Default.ERR_PASSWORDS );
                        this.tbReEnterPassword.Text = String.Empty;
                        this.tbPassword.Text = String.Empty;
                        this.tbPassword.Select();

                        return false;
                    }
                }
            }

            return true;
        }

        //---
		// Implement to update and initialize the registering page state.
		//---
		private void UpdateProgressBar(bool full)
		{			
			// With false the bar advances by Step (2), for example from 1 to 3. With true it jumps
			// to Maximum (5). Update repaints it at once rather than waiting for the next paint
			// message.
			if( full == false )
				this.pbarRegistering.PerformStep();
			else
				this.pbarRegistering.Value = this.pbarRegistering.Maximum;

			this.pbarRegistering.Update(); 
		}

		//---
		// Implement to load resources.
		//---
		private void LoadResources()
		{	
			// Overwrites the designer's fixed labels, button texts and tags with configured
			// strings.
			this.lblExplain.Text = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_EXPLAIN_FORMAT_USERID;
			this.Text = string.Format("{0} {1} {2}", Configuration.AppDescription, NorvaLor.Properties.Settings.Default.COLON, NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REGISTRATION);

			this.btnNext.Text = NorvaLor.Properties.Settings.Default.BTNNEXT;
			this.btnBack.Text = NorvaLor.Properties.Settings.Default.BTNBACK;

			// Tags double as the field names inserted into the ValidateTextBox format messages.
			this.tbReEnterPassword.Tag = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REPSWD;
			this.lblReEnterPassword.Text = string.Format("{0}{1}", NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REPSWD, NorvaLor.Properties.Settings.Default.COLON);
			
			this.lblFirstName.Text = string.Format("{0}{1}", NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_FIRST_NAME, NorvaLor.Properties.Settings.Default.COLON);
			this.tbFirstName.Tag = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_FIRST_NAME;
			this.tbLastName.Tag = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_LAST_NAME;
			this.tbUserName.Tag = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_USERID;
			this.tbPassword.Tag = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_PASSWORD;
			this.tbEmail.Tag = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_EMAIL;

			this.lblLastName.Text = string.Format("{0}{1}", NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_LAST_NAME, NorvaLor.Properties.Settings.Default.COLON);
			this.lblUserName.Text = string.Format("{0}{1}", NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_USERID, NorvaLor.Properties.Settings.Default.COLON);
			this.lblPassword.Text = string.Format("{0}{1}", NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_PASSWORD, NorvaLor.Properties.Settings.Default.COLON);
			this.lblEmail.Text = string.Format("{0}{1}", NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_EMAIL, NorvaLor.Properties.Settings.Default.COLON);

			this.lblRegistering.Text = NorvaLor.Properties.Settings.Default.REGISTRATION_WINDOW_REGISTERING_USER_PRGRS;
		}

		//---
		// Implement to enable or disable button on the buttonpanel.
		//---
		private void EnableButton(bool back, bool next, bool cancel)
		{
			// Arguments follow the panel order: back, next, cancel.
			this.btnBack.Enabled = back;
			this.btnNext.Enabled = next;
			this.btnCancel.Enabled = cancel;
		}		
        #endregion
    }
}
