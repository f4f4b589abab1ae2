/*
 * A dialog for editing manual proxy servers (HTTP, secure, Socks4 and Socks5 address and port) and
 * optional proxy credentials, all held in Options.Instance.ProxyOptions. On Load, LoadSetting
 * copies the stored values into the text boxes and the checkbox, and the checkbox then enables or
 * disables the account group. OK runs ValidateInput over the four port boxes and, only if every
 * one passes, SaveSettings writes all fields back and the form closes. Cancel or Escape closes
 * without writing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NorvaLor;
using RallaLix.Model;
using RallaLix.Model.Properties;
using RallaLix.Model.utils.UI;
using RallaLix.Model.utils.Options;
using RallaLix.UI.Utils;
using DaldeNor = Leaf.Controls.Drawing.Tools;

namespace RallaLix.UI
{
	public class ServerSettings : Form
	{
        #region Controls
        private Button btnCancel;
		private Button btnNext;
		private GroupBox grbServers;
		private Label lblHttp;
		private TextBox txtHttp;
		private TextBox txtHttps;
		private Label lblHttps;
		private Label lblSocks;
		private Label lblType;
		private Label lblAdr;
		private Label blbPort;
		private TextBox txtHttpPort;
		private TextBox txtHttpsPort;
		private Label lblSocks5;
		private TextBox txtSocks4Port;
		private TextBox txtSocks4;
		private TextBox txtSocks5Port;
		private TextBox txtSocks5;
		private GroupBox grbAccount;
		private Label lblPassword;
		private TextBox tbPassword;
		private Label lblUserName;
		private TextBox tbUserName;
        /// <summary>
        /// Sits on the form itself, over the untitled account group, rather than inside it, so
        /// disabling grbAccount never disables the checkbox that re-enables it.
        /// </summary>
        private CheckBox chbAth;
        private System.ComponentModel.Container components = null;
        #endregion
        #region Init
        public ServerSettings()
        {
            InitializeComponent();
            // Must follow InitializeComponent: it overwrites the designer's fixed texts and tags
            // with resource strings, and the controls must already exist.
            LoadResources();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Character 27 is Escape. KeyPreview is set, so the form sees the key before the
            // focused text box does.
            if ((int)e.KeyChar == 27)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.grbServers = new System.Windows.Forms.GroupBox();
            this.txtSocks5Port = new System.Windows.Forms.TextBox();
            this.lblSocks5 = new System.Windows.Forms.Label();
            this.txtSocks5 = new System.Windows.Forms.TextBox();
            this.txtSocks4Port = new System.Windows.Forms.TextBox();
            this.txtHttpsPort = new System.Windows.Forms.TextBox();
            this.txtHttpPort = new System.Windows.Forms.TextBox();
            this.blbPort = new System.Windows.Forms.Label();
            this.lblAdr = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblSocks = new System.Windows.Forms.Label();
            this.txtHttps = new System.Windows.Forms.TextBox();
            this.lblHttps = new System.Windows.Forms.Label();
            this.txtHttp = new System.Windows.Forms.TextBox();
            this.lblHttp = new System.Windows.Forms.Label();
            this.txtSocks4 = new System.Windows.Forms.TextBox();
            this.grbAccount = new System.Windows.Forms.GroupBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.chbAth = new System.Windows.Forms.CheckBox();
            this.grbServers.SuspendLayout();
            this.grbAccount.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(248, 294);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(62, 20);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            // 
            // btnNext
            // 
            this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNext.Location = new System.Drawing.Point(176, 294);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(62, 20);
            this.btnNext.TabIndex = 9;
            this.btnNext.Text = "OK";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // grbServers
            // 
            this.grbServers.Controls.Add(this.txtSocks5Port);
            this.grbServers.Controls.Add(this.lblSocks5);
            this.grbServers.Controls.Add(this.txtSocks5);
            this.grbServers.Controls.Add(this.txtSocks4Port);
            this.grbServers.Controls.Add(this.txtHttpsPort);
            this.grbServers.Controls.Add(this.txtHttpPort);
            this.grbServers.Controls.Add(this.blbPort);
            this.grbServers.Controls.Add(this.lblAdr);
            this.grbServers.Controls.Add(this.lblType);
            this.grbServers.Controls.Add(this.lblSocks);
            this.grbServers.Controls.Add(this.txtHttps);
            this.grbServers.Controls.Add(this.lblHttps);
            this.grbServers.Controls.Add(this.txtHttp);
            this.grbServers.Controls.Add(this.lblHttp);
            this.grbServers.Controls.Add(this.txtSocks4);
            this.grbServers.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grbServers.Location = new System.Drawing.Point(17, 12);
            this.grbServers.Name = "grbServers";
            this.grbServers.Size = new System.Drawing.Size(296, 180);
            this.grbServers.TabIndex = 17;
            this.grbServers.TabStop = false;
            this.grbServers.Text = "Servers";
            // 
            // txtSocks5Port
            // 
            this.txtSocks5Port.Location = new System.Drawing.Point(192, 141);
            this.txtSocks5Port.Name = "txtSocks5Port";
            this.txtSocks5Port.Size = new System.Drawing.Size(73, 20);
            this.txtSocks5Port.TabIndex = 8;
            this.txtSocks5Port.Tag = "Socks5 port";
            // 
            // lblSocks5
            // 
            this.lblSocks5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSocks5.Location = new System.Drawing.Point(32, 143);
            this.lblSocks5.Name = "lblSocks5";
            this.lblSocks5.Size = new System.Drawing.Size(40, 16);
            this.lblSocks5.TabIndex = 12;
            this.lblSocks5.Text = "Socks5:";
            // 
            // txtSocks5
            // 
            this.txtSocks5.Location = new System.Drawing.Point(88, 141);
            this.txtSocks5.Name = "txtSocks5";
            this.txtSocks5.Size = new System.Drawing.Size(80, 20);
            this.txtSocks5.TabIndex = 7;
            // 
            // txtSocks4Port
            // 
            this.txtSocks4Port.Location = new System.Drawing.Point(192, 112);
            this.txtSocks4Port.Name = "txtSocks4Port";
            this.txtSocks4Port.Size = new System.Drawing.Size(73, 20);
            this.txtSocks4Port.TabIndex = 6;
            this.txtSocks4Port.Tag = "Socks4 port";
            // 
            // txtHttpsPort
            // 
            this.txtHttpsPort.Location = new System.Drawing.Point(192, 85);
            this.txtHttpsPort.Name = "txtHttpsPort";
            this.txtHttpsPort.Size = new System.Drawing.Size(73, 20);
            this.txtHttpsPort.TabIndex = 4;
            this.txtHttpsPort.Tag = "Secure port";
            // 
            // txtHttpPort
            // 
            this.txtHttpPort.Location = new System.Drawing.Point(192, 57);
            this.txtHttpPort.Name = "txtHttpPort";
            this.txtHttpPort.Size = new System.Drawing.Size(72, 20);
            this.txtHttpPort.TabIndex = 2;
            this.txtHttpPort.Tag = "Http port";
            // 
            // blbPort
            // 
            this.blbPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.blbPort.Location = new System.Drawing.Point(216, 24);
            this.blbPort.Name = "blbPort";
            this.blbPort.Size = new System.Drawing.Size(22, 16);
            this.blbPort.TabIndex = 8;
            this.blbPort.Text = "Port";
            // 
            // lblAdr
            // 
            this.lblAdr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAdr.Location = new System.Drawing.Point(108, 24);
            this.lblAdr.Name = "lblAdr";
            this.lblAdr.Size = new System.Drawing.Size(40, 16);
            this.lblAdr.TabIndex = 7;
            this.lblAdr.Text = "Address";
            // 
            // lblType
            // 
            this.lblType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblType.Location = new System.Drawing.Point(33, 24);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(40, 16);
            this.lblType.TabIndex = 6;
            this.lblType.Text = "Type";
            // 
            // lblSocks
            // 
            this.lblSocks.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSocks.Location = new System.Drawing.Point(32, 115);
            this.lblSocks.Name = "lblSocks";
            this.lblSocks.Size = new System.Drawing.Size(40, 16);
            this.lblSocks.TabIndex = 4;
            this.lblSocks.Text = "Socks4:";
            // 
            // txtHttps
            // 
            this.txtHttps.Location = new System.Drawing.Point(88, 85);
            this.txtHttps.Name = "txtHttps";
            this.txtHttps.Size = new System.Drawing.Size(80, 20);
            this.txtHttps.TabIndex = 3;
            // 
            // lblHttps
            // 
            this.lblHttps.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblHttps.Location = new System.Drawing.Point(32, 87);
            this.lblHttps.Name = "lblHttps";
            this.lblHttps.Size = new System.Drawing.Size(48, 16);
            this.lblHttps.TabIndex = 2;
            this.lblHttps.Text = "Secure:";
            // 
            // txtHttp
            // 
            this.txtHttp.Location = new System.Drawing.Point(88, 57);
            this.txtHttp.Name = "txtHttp";
            this.txtHttp.Size = new System.Drawing.Size(80, 20);
            this.txtHttp.TabIndex = 1;
            // 
            // lblHttp
            // 
            this.lblHttp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblHttp.Location = new System.Drawing.Point(32, 60);
            this.lblHttp.Name = "lblHttp";
            this.lblHttp.Size = new System.Drawing.Size(40, 16);
            this.lblHttp.TabIndex = 0;
            this.lblHttp.Text = "HTTP:";
            // 
            // txtSocks4
            // 
            this.txtSocks4.Location = new System.Drawing.Point(88, 112);
            this.txtSocks4.Name = "txtSocks4";
            this.txtSocks4.Size = new System.Drawing.Size(80, 20);
            this.txtSocks4.TabIndex = 5;
            // 
            // grbAccount
            // 
            this.grbAccount.Controls.Add(this.lblPassword);
            this.grbAccount.Controls.Add(this.tbPassword);
            this.grbAccount.Controls.Add(this.lblUserName);
            this.grbAccount.Controls.Add(this.tbUserName);
            this.grbAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grbAccount.Location = new System.Drawing.Point(17, 195);
            this.grbAccount.Name = "grbAccount";
            this.grbAccount.Size = new System.Drawing.Size(296, 88);
            this.grbAccount.TabIndex = 24;
            this.grbAccount.TabStop = false;
            // 
            // lblPassword
            // 
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPassword.Location = new System.Drawing.Point(16, 53);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(64, 13);
            this.lblPassword.TabIndex = 25;
            this.lblPassword.Text = "Password:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(128, 51);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(152, 20);
            this.tbPassword.TabIndex = 24;
            // 
            // lblUserName
            // 
            this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblUserName.Location = new System.Drawing.Point(16, 26);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(64, 16);
            this.lblUserName.TabIndex = 23;
            this.lblUserName.Text = "User Name:";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(128, 22);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(152, 20);
            this.tbUserName.TabIndex = 22;
            // 
            // chbAth
            // 
            this.chbAth.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbAth.Location = new System.Drawing.Point(25, 194);
            this.chbAth.Name = "chbAth";
            this.chbAth.Size = new System.Drawing.Size(140, 16);
            this.chbAth.TabIndex = 35;
            this.chbAth.Tag = "";
            this.chbAth.Text = "Authentication Required";
            this.chbAth.CheckedChanged += new System.EventHandler(this.chbAth_CheckedChanged);
            // 
            // ServerSettings
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(330, 327);
            this.Controls.Add(this.chbAth);
            this.Controls.Add(this.grbAccount);
            this.Controls.Add(this.grbServers);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNext);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Proxy settings";
            this.Load += new System.EventHandler(this.PAccountForm_Load);
            this.grbServers.ResumeLayout(false);
            this.grbServers.PerformLayout();
            this.grbAccount.ResumeLayout(false);
            this.grbAccount.PerformLayout();
            this.ResumeLayout(false);

        }

        private void LoadResources()
        {
            Icon = DaldeNor.GetIconNewSize(NorvaLor.Resources.logged, Settings.Default.LOGGEDIN_ICON_16);
            
            btnCancel.Text = NorvaLor.Resources.BTNCANCEL;
            btnNext.Text = NorvaLor.Resources.BTNOK;
            grbServers.Text = NorvaLor.Resources.OPTIONS_WINDOW_SERVERS;
            // Port boxes keep their display name in Tag, and ValidtePort puts that name into its
            // error message.
            txtSocks5Port.Tag = NorvaLor.Resources.OPTIONS_WINDOW_SOCKS5_PORT;
            // Label text is the resource name followed by the separate COLON resource. The same
            // pattern is used for every label below.
            lblSocks5.Text = String.Format("{0}{1}", 
                NorvaLor.Resources.OPTIONS_WINDOW_SOCKS5, 
                NorvaLor.Resources.COLON);
            
            txtSocks4Port.Tag = NorvaLor.Resources.OPTIONS_WINDOW_SOCKS4_PORT;
            txtHttpsPort.Tag = NorvaLor.Resources.OPTIONS_WINDOW_HTTPS_PORT;
            txtHttpPort.Tag = NorvaLor.Resources.OPTIONS_WINDOW_HTTP_PORT;
            blbPort.Text = NorvaLor.Resources.OPTIONS_WINDOW_PORT;
            lblAdr.Text = NorvaLor.Resources.OPTIONS_WINDOW_ADDRESS;
            lblType.Text = NorvaLor.Resources.OPTIONS_WINDOW_TYPE;
            lblSocks.Text = String.Format("{0}{1}",
                NorvaLor.Resources.OPTIONS_WINDOW_SOCKS4,
                NorvaLor.Resources.COLON);
            lblHttps.Text = String.Format("{0}{1}",
                NorvaLor.Resources.OPTIONS_WINDOW_HTTPS,
                NorvaLor.Resources.COLON);
            lblHttp.Text = String.Format("{0}{1}",
                NorvaLor.Resources.OPTIONS_WINDOW_HTTP,
                NorvaLor.Resources.COLON);
            lblPassword.Text = String.Format("{0}{1}",
                NorvaLor.Resources.OPTIONS_WINDOW_PASSWORD,
                NorvaLor.Resources.COLON);
            lblUserName.Text = String.Format("{0}{1}",
                NorvaLor.Resources.OPTIONS_WINDOW_USER_NAME,
                NorvaLor.Resources.COLON);
            chbAth.Text = NorvaLor.Resources.OPTIONS_WINDOW_AUTH_REQUIRED;

            Text = NorvaLor.Resources.OPTIONS_WINDOW_PROXY_SETTS;
        }
		#endregion
        #endregion
        #region Methods
        bool ValidateInput()
		{
			// Uses &= instead of && so all four ports are always checked, and each invalid one
			// shows its own error box, rather than stopping at the first failure.
			bool result = ValidtePort(txtHttpPort);
			result &= ValidtePort(txtHttpsPort);
			result &= ValidtePort(txtSocks4Port);
			result &= ValidtePort(txtSocks5Port);
			return result;
		}

		bool ValidtePort(TextBox txtBox)
		{
			bool result = true;
			int port;
			try
			{
				// An empty port counts as unset and passes. Address boxes are not checked at all.
				if (txtBox.Text == String.Empty)
				{
					return true;
				}
				// Non-numeric text or text beyond the int range (for example "abc" or
				// "99999999999") makes Convert.ToInt32 throw, and the catch treats that as
				// invalid. Parsed values must lie in 0..65535, so "65536" fails and "0" passes.
				port = Convert.ToInt32(txtBox.Text);
				if(port < 0 || port > 65535 )
				{
					result = false;
				}
			}
			catch
			{
				result = false;
			}
			if(!result)
			{
				// Reports the failure with the box's Tag as the field name inside the ERROR_VALUE
				// format string.
				SafetyWindowShower<global::Leaf.Controls.MessageForm> s = 
					new SafetyWindowShower<global::Leaf.Controls.MessageForm>();
				s.Show(this, TypeIcon.Error, 
					NorvaLor.Resources.MSGBOX_CAPTION_VALIDATE, 
					String.Format(NorvaLor.Resources.ERROR_VALUE, (string)txtBox.Tag)
					);
			}
			return result;
		}

		void LoadSetting()
		{
			// Runs from the Load event, so the boxes show the stored options as they were when the
			// form opened.
			txtHttp.Text = Options.Instance.ProxyOptions.ManualProxy.HttpProxyAddress;
			txtHttpPort.Text = Options.Instance.ProxyOptions.ManualProxy.HttpProxyPort;
			txtHttps.Text = Options.Instance.ProxyOptions.ManualProxy.HttpsProxyAddress;
			txtHttpsPort.Text = Options.Instance.ProxyOptions.ManualProxy.HttpsProxyPort;
			txtSocks4.Text = Options.Instance.ProxyOptions.ManualProxy.Socks4ProxyAddress;
			txtSocks4Port.Text = Options.Instance.ProxyOptions.ManualProxy.Socks4ProxyPort;
			txtSocks5.Text = Options.Instance.ProxyOptions.ManualProxy.Socks5ProxyAddress;
			txtSocks5Port.Text = Options.Instance.ProxyOptions.ManualProxy.Socks5ProxyPort;
			tbUserName.Text = Options.Instance.ProxyOptions.ProxyUser;
			tbPassword.Text = Options.Instance.ProxyOptions.ProxyPassword;

			chbAth.Checked = Options.Instance.ProxyOptions.EnableProxyAccount;
			// Set explicitly because assigning Checked raises CheckedChanged only when the value
			// changes. A stored false would otherwise leave the group at its designer default of
			// enabled.
			grbAccount.Enabled = chbAth.Checked;
		}

		void SaveSettings()
		{
			// If any options setter throws, the remaining assignments are skipped and the
			// exception is swallowed, so btnNext_Click still closes the form.
			try
			{
                Options.Instance.ProxyOptions.ManualProxy.HttpProxyAddress = txtHttp.Text;
                Options.Instance.ProxyOptions.ManualProxy.HttpProxyPort = txtHttpPort.Text;
                Options.Instance.ProxyOptions.ManualProxy.HttpsProxyAddress = txtHttps.Text;
                Options.Instance.ProxyOptions.ManualProxy.HttpsProxyPort = txtHttpsPort.Text;
                Options.Instance.ProxyOptions.ManualProxy.Socks4ProxyAddress = txtSocks4.Text;
                Options.Instance.ProxyOptions.ManualProxy.Socks4ProxyPort = txtSocks4Port.Text;
                Options.Instance.ProxyOptions.ManualProxy.Socks5ProxyAddress = txtSocks5.Text;
                Options.Instance.ProxyOptions.ManualProxy.Socks5ProxyPort = txtSocks5Port.Text;
                Options.Instance.ProxyOptions.ProxyUser = tbUserName.Text;
                Options.Instance.ProxyOptions.ProxyPassword = tbPassword.Text;
                // User name and password are written whatever the checkbox state. Only this flag
                // records whether they apply.
                Options.Instance.ProxyOptions.EnableProxyAccount = chbAth.Checked;
			}
			catch
			{ 
			}	
        }
        #endregion
        #region Events
        private void btnNext_Click(object sender, EventArgs e)
		{
			// On failure the form stays open with the user's entries intact, so they can be
			// corrected.
			if(!ValidateInput())
			{
				return;
			}
			SaveSettings();
			Close();
		}

		private void PAccountForm_Load(object sender, EventArgs e)
		{
			LoadSetting();
		}

		private void chbAth_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps the account group's Enabled state in step with the checkbox, both on user
			// clicks and when LoadSetting sets Checked.
			grbAccount.Enabled = ((CheckBox)sender).Checked;
		}
        #endregion
    }
}
