/*
 * Shows a tabbed options dialog for login, connection, advanced, firewall and ReadyDrop settings,
 * copying them from the Options singleton on load and back into it on OK. The constructor builds
 * the controls, replaces their text with localized resources and binds the fixed drop-down lists.
 * OnLoad then calls LoadSettings, sets which controls are enabled and places the user name.
 * OnClickOk validates the port and, when a user name is typed, the login fields; only then does it
 * save, set DialogResult and hide. The labels and one balloon tooltip carry error marks, which
 * ResetErrorMark always clears before SetErrorMark adds one, and the form hides instead of closing
 * so one instance is reused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Leaf.Controls.Utils;
using RallaLix.Model.utils;
namespace RallaLix.UI
{
	/// <summary>
	/// The base dialog supplies the panel, sidebar, OK and Cancel buttons and the components
	/// container used below, and it calls the OnClickOk, OnClickCancel and OnLoad overrides.
	/// </summary>
	public class OptionsForm : Leaf.Controls.Utils.BaseDialog
	{
		#region Variables

		/// <summary>
		/// Holds the last user name that passed validation in OnClickOk. It stays empty until then,
		/// and UpdateUserChBox writes it back into the user box.
		/// </summary>
		private string userId = string.Empty;
		private string password = string.Empty;

		protected System.Windows.Forms.TabControl tcOptions;
		protected System.Windows.Forms.TabPage tbpFireWall;
		protected System.Windows.Forms.TabPage tbpConnSett;
		protected System.Windows.Forms.GroupBox grbChilde1;
		protected System.Windows.Forms.Label lblMake;
		protected System.Windows.Forms.ComboBox cbMake;
		protected System.Windows.Forms.GroupBox grbChilde2;
		protected System.Windows.Forms.Label lblModel;
		protected System.Windows.Forms.TextBox txtModel;
		protected System.Windows.Forms.Label lblNmfr;
		protected System.Windows.Forms.ComboBox cbNumFW;
		protected System.Windows.Forms.TabPage tbpAppSett;
		protected System.Windows.Forms.GroupBox grbChilde3;
		protected System.Windows.Forms.GroupBox grbChilde5;
		protected System.Windows.Forms.TextBox txtPort;
		protected System.Windows.Forms.Label lblPort;
		protected System.Windows.Forms.ComboBox cbProtocol;
		protected System.Windows.Forms.Label lblProtocol;
		/// <summary>
		/// Besides holding its designer value, Tag on this checkbox works as a bool switch for the
		/// port-forwarding warning. LoadSettings flips it around the programmatic Checked change.
		/// </summary>
		protected System.Windows.Forms.CheckBox chBoxFRWRD;
		protected System.Windows.Forms.GroupBox grbPStngs;
		protected System.Windows.Forms.Button btnServer;
		protected System.Windows.Forms.CheckBox chbManually;
		protected System.Windows.Forms.CheckBox chbAutoDetect;
		protected System.Windows.Forms.GroupBox grpbChildeInChilde3;
		protected System.Windows.Forms.Label lblUserName;
		protected System.Windows.Forms.ComboBox cbUserName;
		protected System.Windows.Forms.TextBox tbPassword;
		protected System.Windows.Forms.Label lblPassword;
		protected System.Windows.Forms.LinkLabel lnklblForgotPass;
		protected System.Windows.Forms.CheckBox chkAutoLogin;
		protected System.Windows.Forms.LinkLabel lnklblNewUser;
		protected System.Windows.Forms.CheckBox chbEnableEncr;
		protected System.Windows.Forms.Label lblVersion;
		protected System.Windows.Forms.TabPage tbpAdvanced;
		protected System.Windows.Forms.GroupBox grbAdvanced;
		protected System.Windows.Forms.CheckBox chbEnableLog;
		protected System.Windows.Forms.CheckBox chbEnableFireWall;
		protected System.Windows.Forms.CheckBox chkRememberID;
		private System.Windows.Forms.GroupBox grbAdcdChildeView;
		protected System.Windows.Forms.CheckBox chbEnableNotify;
		protected System.Windows.Forms.ComboBox cbPriority;
		protected System.Windows.Forms.Label lblPriority;
		private System.Windows.Forms.CheckBox chbRescanDevLst;
		private System.Windows.Forms.CheckBox chbReuseConn;
		protected System.Windows.Forms.TabPage tabServices;
		protected System.Windows.Forms.GroupBox grbServices;
		private System.Windows.Forms.GroupBox grbReadyDrop;
		private System.Windows.Forms.Label lblReadyDropFolder;
		protected System.Windows.Forms.TextBox tbReadyDropFolder;
		protected System.Windows.Forms.Button btnReadyDropFolder;
		protected System.Windows.Forms.FolderBrowserDialog fbdReadyDropFolder;
		private System.Windows.Forms.CheckBox cbRDShortCut;
		private System.Windows.Forms.CheckBox cbRDAutoStart;
		/// <summary>
		/// One tooltip is shared by every error mark. ResetErrorMark's RemoveAll therefore clears
		/// user, password and port tips at once.
		/// </summary>
		private System.Windows.Forms.ToolTip errorTTip;

		#endregion
		//=========================================================	
		#region Constructor

		public OptionsForm()
		{
			// InitializeComponent must run first, because Initialize and the list builders set
			// properties on controls that only exist after it.
			InitializeComponent();
			// Initialize runs LoadResources, so txtPort holds the resource default port before
			// LoadSettings puts in the saved value.
			Initialize();
			//fill lists with values
			UpdateCBM();
			// Every list is bound here, once per instance. LoadSettings can then select saved
			// values by their untranslated Value strings.
			UpdateCBNFW();
			UpdateCBPr();
			UpdateCBPrt();
		}

		~OptionsForm()
		{
			Dispose(false);
		}

		#endregion
		//=========================================================	
		#region Override Function

		protected override void Dispose(bool disposing)
		{
			chBoxFRWRD.CheckedChanged -= new System.EventHandler(chBoxFRWRD_CheckedChanged);
			base.Dispose(disposing);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			base.WndProc(ref m);
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			// Char 27 is Escape. The form is hidden rather than closed, so the same instance can
			// be shown again.
			if (e.KeyChar == (char)27)
			{
				this.Hide();
			}
		}

		#endregion
		//=========================================================	
		#region Functions

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tcOptions = new System.Windows.Forms.TabControl();
			this.tbpAppSett = new System.Windows.Forms.TabPage();
			this.grbChilde3 = new System.Windows.Forms.GroupBox();
			this.grpbChildeInChilde3 = new System.Windows.Forms.GroupBox();
			this.chkRememberID = new System.Windows.Forms.CheckBox();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lnklblForgotPass = new System.Windows.Forms.LinkLabel();
			this.lnklblNewUser = new System.Windows.Forms.LinkLabel();
			this.chkAutoLogin = new System.Windows.Forms.CheckBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.cbUserName = new System.Windows.Forms.ComboBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.tbpConnSett = new System.Windows.Forms.TabPage();
			this.grbPStngs = new System.Windows.Forms.GroupBox();
			this.btnServer = new System.Windows.Forms.Button();
			this.chbManually = new System.Windows.Forms.CheckBox();
			this.chbAutoDetect = new System.Windows.Forms.CheckBox();
			this.chBoxFRWRD = new System.Windows.Forms.CheckBox();
			this.grbChilde5 = new System.Windows.Forms.GroupBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.cbProtocol = new System.Windows.Forms.ComboBox();
			this.lblProtocol = new System.Windows.Forms.Label();
			this.grbChilde2 = new System.Windows.Forms.GroupBox();
			this.chbEnableEncr = new System.Windows.Forms.CheckBox();
			this.tbpAdvanced = new System.Windows.Forms.TabPage();
			this.grbAdvanced = new System.Windows.Forms.GroupBox();
			this.chbReuseConn = new System.Windows.Forms.CheckBox();
			this.chbRescanDevLst = new System.Windows.Forms.CheckBox();
			this.cbPriority = new System.Windows.Forms.ComboBox();
			this.lblPriority = new System.Windows.Forms.Label();
			this.grbAdcdChildeView = new System.Windows.Forms.GroupBox();
			this.chbEnableNotify = new System.Windows.Forms.CheckBox();
			this.chbEnableFireWall = new System.Windows.Forms.CheckBox();
			this.chbEnableLog = new System.Windows.Forms.CheckBox();
			this.tabServices = new System.Windows.Forms.TabPage();
			this.grbServices = new System.Windows.Forms.GroupBox();
			this.grbReadyDrop = new System.Windows.Forms.GroupBox();
			this.cbRDAutoStart = new System.Windows.Forms.CheckBox();
			this.cbRDShortCut = new System.Windows.Forms.CheckBox();
			this.btnReadyDropFolder = new System.Windows.Forms.Button();
			this.tbReadyDropFolder = new System.Windows.Forms.TextBox();
			this.lblReadyDropFolder = new System.Windows.Forms.Label();
			this.tbpFireWall = new System.Windows.Forms.TabPage();
			this.grbChilde1 = new System.Windows.Forms.GroupBox();
			this.cbNumFW = new System.Windows.Forms.ComboBox();
			this.lblNmfr = new System.Windows.Forms.Label();
			this.txtModel = new System.Windows.Forms.TextBox();
			this.lblModel = new System.Windows.Forms.Label();
			this.lblMake = new System.Windows.Forms.Label();
			this.cbMake = new System.Windows.Forms.ComboBox();
			this.fbdReadyDropFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.errorTTip = new System.Windows.Forms.ToolTip();
			this.grpBxMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).BeginInit();
			this.pnlMain.SuspendLayout();
			this.tcOptions.SuspendLayout();
			this.tbpAppSett.SuspendLayout();
			this.grbChilde3.SuspendLayout();
			this.grpbChildeInChilde3.SuspendLayout();
			this.tbpConnSett.SuspendLayout();
			this.grbPStngs.SuspendLayout();
			this.grbChilde5.SuspendLayout();
			this.grbChilde2.SuspendLayout();
			this.tbpAdvanced.SuspendLayout();
			this.grbAdvanced.SuspendLayout();
			this.grbAdcdChildeView.SuspendLayout();
			this.tabServices.SuspendLayout();
			this.grbServices.SuspendLayout();
			this.grbReadyDrop.SuspendLayout();
			this.tbpFireWall.SuspendLayout();
			this.grbChilde1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.Controls.Add(this.tcOptions);
			// 
			// tcOptions
			// 
			this.tcOptions.Controls.Add(this.tbpAppSett);
			this.tcOptions.Controls.Add(this.tbpConnSett);
			this.tcOptions.Controls.Add(this.tbpAdvanced);
			this.tcOptions.Controls.Add(this.tbpFireWall);
			this.tcOptions.ItemSize = new System.Drawing.Size(58, 20);
			this.tcOptions.Location = new System.Drawing.Point(-5, 36);
			this.tcOptions.Multiline = true;
			this.tcOptions.Name = "tcOptions";
			this.tcOptions.SelectedIndex = 0;
			this.tcOptions.Size = new System.Drawing.Size(364, 230);
			this.tcOptions.TabIndex = 13;
			// 
			// tbpAppSett
			// 
			this.tbpAppSett.BackColor = System.Drawing.SystemColors.Control;
			this.tbpAppSett.Controls.Add(this.grbChilde3);
			this.tbpAppSett.Location = new System.Drawing.Point(4, 24);
			this.tbpAppSett.Name = "tbpAppSett";
			this.tbpAppSett.Size = new System.Drawing.Size(356, 202);
			this.tbpAppSett.TabIndex = 2;
			this.tbpAppSett.Text = "Application settings";
			this.tbpAppSett.Validating += new System.ComponentModel.CancelEventHandler(this.tbpAppSett_Validating);
			// 
			// grbChilde3
			// 
			this.grbChilde3.Controls.Add(this.grpbChildeInChilde3);
			this.grbChilde3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbChilde3.Location = new System.Drawing.Point(4, 8);
			this.grbChilde3.Name = "grbChilde3";
			this.grbChilde3.Size = new System.Drawing.Size(349, 184);
			this.grbChilde3.TabIndex = 2;
			this.grbChilde3.TabStop = false;
			// 
			// grpbChildeInChilde3
			// 
			this.grpbChildeInChilde3.Controls.Add(this.chkRememberID);
			this.grpbChildeInChilde3.Controls.Add(this.lblVersion);
			this.grpbChildeInChilde3.Controls.Add(this.lnklblForgotPass);
			this.grpbChildeInChilde3.Controls.Add(this.lnklblNewUser);
			this.grpbChildeInChilde3.Controls.Add(this.chkAutoLogin);
			this.grpbChildeInChilde3.Controls.Add(this.lblUserName);
			this.grpbChildeInChilde3.Controls.Add(this.cbUserName);
			this.grpbChildeInChilde3.Controls.Add(this.tbPassword);
			this.grpbChildeInChilde3.Controls.Add(this.lblPassword);
			this.grpbChildeInChilde3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpbChildeInChilde3.Location = new System.Drawing.Point(15, 15);
			this.grpbChildeInChilde3.Name = "grpbChildeInChilde3";
			this.grpbChildeInChilde3.Size = new System.Drawing.Size(319, 160);
			this.grpbChildeInChilde3.TabIndex = 13;
			this.grpbChildeInChilde3.TabStop = false;
			this.grpbChildeInChilde3.Text = "Log in Settings";
			// 
			// chkRememberID
			// 
			this.chkRememberID.BackColor = System.Drawing.SystemColors.Control;
			this.chkRememberID.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRememberID.Location = new System.Drawing.Point(118, 83);
			this.chkRememberID.Name = "chkRememberID";
			this.chkRememberID.Size = new System.Drawing.Size(160, 16);
			this.chkRememberID.TabIndex = 42;
			this.chkRememberID.Text = "Remember my ID && password";
			this.chkRememberID.UseVisualStyleBackColor = false;
			// 
			// lblVersion
			// 
			this.lblVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblVersion.Location = new System.Drawing.Point(173, 141);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(120, 16);
			this.lblVersion.TabIndex = 47;
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lnklblForgotPass
			// 
			this.lnklblForgotPass.BackColor = System.Drawing.Color.Transparent;
			this.lnklblForgotPass.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lnklblForgotPass.Location = new System.Drawing.Point(8, 137);
			this.lnklblForgotPass.Name = "lnklblForgotPass";
			this.lnklblForgotPass.Size = new System.Drawing.Size(96, 16);
			this.lnklblForgotPass.TabIndex = 45;
			this.lnklblForgotPass.TabStop = true;
			this.lnklblForgotPass.Text = "Forgot password";
			this.lnklblForgotPass.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lnklblForgotPass.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
			this.lnklblForgotPass.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklblForgotPass_LinkClicked);
			// 
			// lnklblNewUser
			// 
			this.lnklblNewUser.BackColor = System.Drawing.Color.Transparent;
			this.lnklblNewUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lnklblNewUser.Location = new System.Drawing.Point(8, 117);
			this.lnklblNewUser.Name = "lnklblNewUser";
			this.lnklblNewUser.Size = new System.Drawing.Size(104, 19);
			this.lnklblNewUser.TabIndex = 44;
			this.lnklblNewUser.TabStop = true;
			this.lnklblNewUser.Text = "Get a new account";
			this.lnklblNewUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lnklblNewUser.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
			this.lnklblNewUser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklblNewUser_LinkClicked);
			// 
			// chkAutoLogin
			// 
			this.chkAutoLogin.BackColor = System.Drawing.SystemColors.Control;
			this.chkAutoLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoLogin.Location = new System.Drawing.Point(118, 104);
			this.chkAutoLogin.Name = "chkAutoLogin";
			this.chkAutoLogin.Size = new System.Drawing.Size(136, 16);
			this.chkAutoLogin.TabIndex = 43;
			this.chkAutoLogin.Text = "Log me in automatically";
			this.chkAutoLogin.UseVisualStyleBackColor = false;
			// 
			// lblUserName
			// 
			this.lblUserName.BackColor = System.Drawing.SystemColors.Control;
			this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblUserName.Location = new System.Drawing.Point(4, 30);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(66, 14);
			this.lblUserName.TabIndex = 39;
			this.lblUserName.Text = "User ID:";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbUserName
			// 
			this.cbUserName.Location = new System.Drawing.Point(74, 27);
			this.cbUserName.Name = "cbUserName";
			this.cbUserName.Size = new System.Drawing.Size(173, 21);
			this.cbUserName.TabIndex = 40;
			this.cbUserName.Tag = "User ID";
			this.cbUserName.SelectedIndexChanged += new System.EventHandler(this.cbUserName_SelectedIndexChanged);
			this.cbUserName.TextChanged += new System.EventHandler(this.cbUserName_TextChanged);
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(74, 56);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(173, 20);
			this.tbPassword.TabIndex = 41;
			this.tbPassword.Tag = "Password";
			// 
			// lblPassword
			// 
			this.lblPassword.BackColor = System.Drawing.SystemColors.Control;
			this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblPassword.Location = new System.Drawing.Point(4, 58);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(67, 16);
			this.lblPassword.TabIndex = 38;
			this.lblPassword.Text = "Password:";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbpConnSett
			// 
			this.tbpConnSett.BackColor = System.Drawing.SystemColors.Control;
			this.tbpConnSett.Controls.Add(this.grbPStngs);
			this.tbpConnSett.Controls.Add(this.chBoxFRWRD);
			this.tbpConnSett.Controls.Add(this.grbChilde5);
			this.tbpConnSett.Controls.Add(this.grbChilde2);
			this.tbpConnSett.Location = new System.Drawing.Point(4, 24);
			this.tbpConnSett.Name = "tbpConnSett";
			this.tbpConnSett.Size = new System.Drawing.Size(356, 202);
			this.tbpConnSett.TabIndex = 1;
			this.tbpConnSett.Text = "Connection settings";
			this.tbpConnSett.Visible = false;
			this.tbpConnSett.Validating += new System.ComponentModel.CancelEventHandler(this.tbpConnSett_Validating);
			// 
			// grbPStngs
			// 
			this.grbPStngs.Controls.Add(this.btnServer);
			this.grbPStngs.Controls.Add(this.chbManually);
			this.grbPStngs.Controls.Add(this.chbAutoDetect);
			this.grbPStngs.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbPStngs.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.grbPStngs.Location = new System.Drawing.Point(19, 112);
			this.grbPStngs.Name = "grbPStngs";
			this.grbPStngs.Size = new System.Drawing.Size(319, 72);
			this.grbPStngs.TabIndex = 22;
			this.grbPStngs.TabStop = false;
			this.grbPStngs.Text = "Proxy Settings";
			// 
			// btnServer
			// 
			this.btnServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnServer.Location = new System.Drawing.Point(216, 43);
			this.btnServer.Name = "btnServer";
			this.btnServer.Size = new System.Drawing.Size(72, 20);
			this.btnServer.TabIndex = 35;
			this.btnServer.Text = "Advanced";
			this.btnServer.Click += new System.EventHandler(this.btnServer_Click);
			// 
			// chbManually
			// 
			this.chbManually.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbManually.Location = new System.Drawing.Point(8, 43);
			this.chbManually.Name = "chbManually";
			this.chbManually.Size = new System.Drawing.Size(152, 16);
			this.chbManually.TabIndex = 34;
			this.chbManually.Tag = "";
			this.chbManually.Text = "Manually Set Proxy Server ";
			this.chbManually.CheckedChanged += new System.EventHandler(this.chbManually_CheckedChanged);
			// 
			// chbAutoDetect
			// 
			this.chbAutoDetect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbAutoDetect.Location = new System.Drawing.Point(8, 22);
			this.chbAutoDetect.Name = "chbAutoDetect";
			this.chbAutoDetect.Size = new System.Drawing.Size(184, 16);
			this.chbAutoDetect.TabIndex = 33;
			this.chbAutoDetect.Tag = "";
			this.chbAutoDetect.Text = "Enable Automatic Proxy Detection";
			// 
			// chBoxFRWRD
			// 
			this.chBoxFRWRD.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chBoxFRWRD.ForeColor = System.Drawing.SystemColors.ControlText;
			this.chBoxFRWRD.Location = new System.Drawing.Point(30, 47);
			this.chBoxFRWRD.Name = "chBoxFRWRD";
			this.chBoxFRWRD.Size = new System.Drawing.Size(137, 16);
			this.chBoxFRWRD.TabIndex = 21;
			this.chBoxFRWRD.Tag = true;
			this.chBoxFRWRD.Text = "Enable port forwarding";
			this.chBoxFRWRD.CheckedChanged += new System.EventHandler(this.chBoxFRWRD_CheckedChanged);
			// 
			// grbChilde5
			// 
			this.grbChilde5.Controls.Add(this.txtPort);
			this.grbChilde5.Controls.Add(this.lblPort);
			this.grbChilde5.Controls.Add(this.cbProtocol);
			this.grbChilde5.Controls.Add(this.lblProtocol);
			this.grbChilde5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbChilde5.Location = new System.Drawing.Point(19, 48);
			this.grbChilde5.Name = "grbChilde5";
			this.grbChilde5.Size = new System.Drawing.Size(319, 56);
			this.grbChilde5.TabIndex = 21;
			this.grbChilde5.TabStop = false;
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(209, 24);
			this.txtPort.MaxLength = 5;
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(56, 20);
			this.txtPort.TabIndex = 23;
			this.txtPort.Tag = "Forward Port";
			this.txtPort.Text = "6300";
			// 
			// lblPort
			// 
			this.lblPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblPort.Location = new System.Drawing.Point(177, 27);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(32, 16);
			this.lblPort.TabIndex = 22;
			this.lblPort.Text = "Port :";
			// 
			// cbProtocol
			// 
			this.cbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProtocol.Location = new System.Drawing.Point(91, 24);
			this.cbProtocol.Name = "cbProtocol";
			this.cbProtocol.Size = new System.Drawing.Size(48, 21);
			this.cbProtocol.TabIndex = 22;
			// 
			// lblProtocol
			// 
			this.lblProtocol.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblProtocol.Location = new System.Drawing.Point(40, 27);
			this.lblProtocol.Name = "lblProtocol";
			this.lblProtocol.Size = new System.Drawing.Size(48, 16);
			this.lblProtocol.TabIndex = 20;
			this.lblProtocol.Text = "Protocol :";
			// 
			// grbChilde2
			// 
			this.grbChilde2.Controls.Add(this.chbEnableEncr);
			this.grbChilde2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbChilde2.Location = new System.Drawing.Point(4, 8);
			this.grbChilde2.Name = "grbChilde2";
			this.grbChilde2.Size = new System.Drawing.Size(349, 184);
			this.grbChilde2.TabIndex = 1;
			this.grbChilde2.TabStop = false;
			// 
			// chbEnableEncr
			// 
			this.chbEnableEncr.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbEnableEncr.Location = new System.Drawing.Point(16, 16);
			this.chbEnableEncr.Name = "chbEnableEncr";
			this.chbEnableEncr.Size = new System.Drawing.Size(112, 16);
			this.chbEnableEncr.TabIndex = 34;
			this.chbEnableEncr.Tag = "";
			this.chbEnableEncr.Text = "Enable Encryption";
			// 
			// tbpAdvanced
			// 
			this.tbpAdvanced.BackColor = System.Drawing.SystemColors.Control;
			this.tbpAdvanced.Controls.Add(this.grbAdvanced);
			this.tbpAdvanced.Location = new System.Drawing.Point(4, 24);
			this.tbpAdvanced.Name = "tbpAdvanced";
			this.tbpAdvanced.Size = new System.Drawing.Size(356, 202);
			this.tbpAdvanced.TabIndex = 3;
			this.tbpAdvanced.Text = "Advanced";
			// 
			// grbAdvanced
			// 
			this.grbAdvanced.Controls.Add(this.chbReuseConn);
			this.grbAdvanced.Controls.Add(this.chbRescanDevLst);
			this.grbAdvanced.Controls.Add(this.cbPriority);
			this.grbAdvanced.Controls.Add(this.lblPriority);
			this.grbAdvanced.Controls.Add(this.grbAdcdChildeView);
			this.grbAdvanced.Controls.Add(this.chbEnableFireWall);
			this.grbAdvanced.Controls.Add(this.chbEnableLog);
			this.grbAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbAdvanced.Location = new System.Drawing.Point(4, 8);
			this.grbAdvanced.Name = "grbAdvanced";
			this.grbAdvanced.Size = new System.Drawing.Size(349, 184);
			this.grbAdvanced.TabIndex = 3;
			this.grbAdvanced.TabStop = false;
			// 
			// chbReuseConn
			// 
			this.chbReuseConn.AutoSize = true;
			this.chbReuseConn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbReuseConn.Location = new System.Drawing.Point(160, 108);
			this.chbReuseConn.Name = "chbReuseConn";
			this.chbReuseConn.Size = new System.Drawing.Size(157, 18);
			this.chbReuseConn.TabIndex = 20;
			this.chbReuseConn.Text = "Reuse connection method";
			this.chbReuseConn.UseVisualStyleBackColor = true;
			// 
			// chbRescanDevLst
			// 
			this.chbRescanDevLst.AutoSize = true;
			this.chbRescanDevLst.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbRescanDevLst.Location = new System.Drawing.Point(17, 150);
			this.chbRescanDevLst.Name = "chbRescanDevLst";
			this.chbRescanDevLst.Size = new System.Drawing.Size(119, 18);
			this.chbRescanDevLst.TabIndex = 19;
			this.chbRescanDevLst.Text = "Rescan device list";
			this.chbRescanDevLst.UseVisualStyleBackColor = true;
			// 
			// cbPriority
			// 
			this.cbPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPriority.Location = new System.Drawing.Point(73, 75);
			this.cbPriority.Name = "cbPriority";
			this.cbPriority.Size = new System.Drawing.Size(192, 21);
			this.cbPriority.TabIndex = 18;
			// 
			// lblPriority
			// 
			this.lblPriority.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblPriority.Location = new System.Drawing.Point(17, 79);
			this.lblPriority.Name = "lblPriority";
			this.lblPriority.Size = new System.Drawing.Size(42, 16);
			this.lblPriority.TabIndex = 17;
			this.lblPriority.Text = "Priority :";
			// 
			// grbAdcdChildeView
			// 
			this.grbAdcdChildeView.Controls.Add(this.chbEnableNotify);
			this.grbAdcdChildeView.Location = new System.Drawing.Point(15, 15);
			this.grbAdcdChildeView.Name = "grbAdcdChildeView";
			this.grbAdcdChildeView.Size = new System.Drawing.Size(319, 51);
			this.grbAdcdChildeView.TabIndex = 16;
			this.grbAdcdChildeView.TabStop = false;
			this.grbAdcdChildeView.Text = "View Settings";
			// 
			// chbEnableNotify
			// 
			this.chbEnableNotify.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbEnableNotify.Location = new System.Drawing.Point(13, 22);
			this.chbEnableNotify.Name = "chbEnableNotify";
			this.chbEnableNotify.Size = new System.Drawing.Size(124, 16);
			this.chbEnableNotify.TabIndex = 16;
			this.chbEnableNotify.Text = "Enable Notifications";
			// 
			// chbEnableFireWall
			// 
			this.chbEnableFireWall.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbEnableFireWall.Location = new System.Drawing.Point(17, 108);
			this.chbEnableFireWall.Name = "chbEnableFireWall";
			this.chbEnableFireWall.Size = new System.Drawing.Size(104, 16);
			this.chbEnableFireWall.TabIndex = 13;
			this.chbEnableFireWall.Text = "Enable firewall";
			// 
			// chbEnableLog
			// 
			this.chbEnableLog.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbEnableLog.Location = new System.Drawing.Point(17, 129);
			this.chbEnableLog.Name = "chbEnableLog";
			this.chbEnableLog.Size = new System.Drawing.Size(104, 16);
			this.chbEnableLog.TabIndex = 14;
			this.chbEnableLog.Text = "Enable Log File";
			// 
			// tabServices
			// 
			this.tabServices.BackColor = System.Drawing.SystemColors.Control;
			this.tabServices.Controls.Add(this.grbServices);
			this.tabServices.Location = new System.Drawing.Point(4, 24);
			this.tabServices.Name = "tabServices";
			this.tabServices.Size = new System.Drawing.Size(356, 202);
			this.tabServices.TabIndex = 4;
			this.tabServices.Text = "Services";
			// 
			// grbServices
			// 
			this.grbServices.Controls.Add(this.grbReadyDrop);
			this.grbServices.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbServices.Location = new System.Drawing.Point(4, 8);
			this.grbServices.Name = "grbServices";
			this.grbServices.Size = new System.Drawing.Size(349, 184);
			this.grbServices.TabIndex = 1;
			this.grbServices.TabStop = false;
			// 
			// grbReadyDrop
			// 
			this.grbReadyDrop.Controls.Add(this.cbRDAutoStart);
			this.grbReadyDrop.Controls.Add(this.cbRDShortCut);
			this.grbReadyDrop.Controls.Add(this.btnReadyDropFolder);
			this.grbReadyDrop.Controls.Add(this.tbReadyDropFolder);
			this.grbReadyDrop.Controls.Add(this.lblReadyDropFolder);
			this.grbReadyDrop.Location = new System.Drawing.Point(15, 15);
			this.grbReadyDrop.Name = "grbReadyDrop";
			this.grbReadyDrop.Size = new System.Drawing.Size(319, 161);
			this.grbReadyDrop.TabIndex = 2;
			this.grbReadyDrop.TabStop = false;
			this.grbReadyDrop.Text = "ReadyDrop";
			// 
			// cbRDAutoStart
			// 
			this.cbRDAutoStart.AutoSize = true;
			this.cbRDAutoStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbRDAutoStart.Location = new System.Drawing.Point(7, 92);
			this.cbRDAutoStart.Name = "cbRDAutoStart";
			this.cbRDAutoStart.Size = new System.Drawing.Size(140, 18);
			this.cbRDAutoStart.TabIndex = 4;
			this.cbRDAutoStart.Text = "Enable Automatic Start";
			this.cbRDAutoStart.UseVisualStyleBackColor = true;
			// 
			// cbRDShortCut
			// 
			this.cbRDShortCut.AutoSize = true;
			this.cbRDShortCut.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbRDShortCut.Location = new System.Drawing.Point(7, 57);
			this.cbRDShortCut.Name = "cbRDShortCut";
			this.cbRDShortCut.Size = new System.Drawing.Size(152, 18);
			this.cbRDShortCut.TabIndex = 3;
			this.cbRDShortCut.Text = "Add Shortcut no Desktop";
			this.cbRDShortCut.UseVisualStyleBackColor = true;
			// 
			// btnReadyDropFolder
			// 
			this.btnReadyDropFolder.Location = new System.Drawing.Point(282, 23);
			this.btnReadyDropFolder.Name = "btnReadyDropFolder";
			this.btnReadyDropFolder.Size = new System.Drawing.Size(32, 30);
			this.btnReadyDropFolder.TabIndex = 2;
			this.btnReadyDropFolder.UseVisualStyleBackColor = true;
			this.btnReadyDropFolder.Click += new System.EventHandler(this.btnReadyDropFolder_Click);
			// 
			// tbReadyDropFolder
			// 
			this.tbReadyDropFolder.Location = new System.Drawing.Point(73, 29);
			this.tbReadyDropFolder.Name = "tbReadyDropFolder";
			this.tbReadyDropFolder.ReadOnly = true;
			this.tbReadyDropFolder.Size = new System.Drawing.Size(205, 20);
			this.tbReadyDropFolder.TabIndex = 1;
			// 
			// lblReadyDropFolder
			// 
			this.lblReadyDropFolder.AutoSize = true;
			this.lblReadyDropFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblReadyDropFolder.Location = new System.Drawing.Point(7, 31);
			this.lblReadyDropFolder.Name = "lblReadyDropFolder";
			this.lblReadyDropFolder.Size = new System.Drawing.Size(70, 13);
			this.lblReadyDropFolder.TabIndex = 0;
			this.lblReadyDropFolder.Text = "Home Folder:";
			// 
			// tbpFireWall
			// 
			this.tbpFireWall.Controls.Add(this.grbChilde1);
			this.tbpFireWall.Location = new System.Drawing.Point(4, 24);
			this.tbpFireWall.Name = "tbpFireWall";
			this.tbpFireWall.Size = new System.Drawing.Size(334, 202);
			this.tbpFireWall.TabIndex = 0;
			this.tbpFireWall.Text = "Firewall settings";
			// 
			// grbChilde1
			// 
			this.grbChilde1.Controls.Add(this.cbNumFW);
			this.grbChilde1.Controls.Add(this.lblNmfr);
			this.grbChilde1.Controls.Add(this.txtModel);
			this.grbChilde1.Controls.Add(this.lblModel);
			this.grbChilde1.Controls.Add(this.lblMake);
			this.grbChilde1.Controls.Add(this.cbMake);
			this.grbChilde1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbChilde1.Location = new System.Drawing.Point(16, 8);
			this.grbChilde1.Name = "grbChilde1";
			this.grbChilde1.Size = new System.Drawing.Size(304, 184);
			this.grbChilde1.TabIndex = 0;
			this.grbChilde1.TabStop = false;
			// 
			// cbNumFW
			// 
			this.cbNumFW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbNumFW.Location = new System.Drawing.Point(113, 120);
			this.cbNumFW.Name = "cbNumFW";
			this.cbNumFW.Size = new System.Drawing.Size(48, 21);
			this.cbNumFW.TabIndex = 7;
			// 
			// lblNmfr
			// 
			this.lblNmfr.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNmfr.Location = new System.Drawing.Point(15, 123);
			this.lblNmfr.Name = "lblNmfr";
			this.lblNmfr.Size = new System.Drawing.Size(96, 16);
			this.lblNmfr.TabIndex = 6;
			this.lblNmfr.Text = "Number of firewalls :";
			// 
			// txtModel
			// 
			this.txtModel.Location = new System.Drawing.Point(51, 81);
			this.txtModel.MaxLength = 20;
			this.txtModel.Name = "txtModel";
			this.txtModel.Size = new System.Drawing.Size(200, 20);
			this.txtModel.TabIndex = 5;
			// 
			// lblModel
			// 
			this.lblModel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblModel.Location = new System.Drawing.Point(15, 83);
			this.lblModel.Name = "lblModel";
			this.lblModel.Size = new System.Drawing.Size(40, 16);
			this.lblModel.TabIndex = 4;
			this.lblModel.Text = "Model :";
			// 
			// lblMake
			// 
			this.lblMake.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblMake.Location = new System.Drawing.Point(15, 44);
			this.lblMake.Name = "lblMake";
			this.lblMake.Size = new System.Drawing.Size(36, 16);
			this.lblMake.TabIndex = 3;
			this.lblMake.Text = "Make :";
			// 
			// cbMake
			// 
			this.cbMake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMake.Location = new System.Drawing.Point(51, 40);
			this.cbMake.Name = "cbMake";
			this.cbMake.Size = new System.Drawing.Size(200, 21);
			this.cbMake.TabIndex = 2;
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.btnNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(420, 306);
			this.Name = "OptionsForm";
			this.Text = "Properties";
			this.grpBxMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).EndInit();
			this.pnlMain.ResumeLayout(false);
			this.tcOptions.ResumeLayout(false);
			this.tbpAppSett.ResumeLayout(false);
			this.grbChilde3.ResumeLayout(false);
			this.grpbChildeInChilde3.ResumeLayout(false);
			this.grpbChildeInChilde3.PerformLayout();
			this.tbpConnSett.ResumeLayout(false);
			this.grbPStngs.ResumeLayout(false);
			this.grbChilde5.ResumeLayout(false);
			this.grbChilde5.PerformLayout();
			this.grbChilde2.ResumeLayout(false);
			this.tbpAdvanced.ResumeLayout(false);
			this.grbAdvanced.ResumeLayout(false);
			this.grbAdvanced.PerformLayout();
			this.grbAdcdChildeView.ResumeLayout(false);
			this.tabServices.ResumeLayout(false);
			this.grbServices.ResumeLayout(false);
			this.grbReadyDrop.ResumeLayout(false);
			this.grbReadyDrop.PerformLayout();
			this.tbpFireWall.ResumeLayout(false);
			this.grbChilde1.ResumeLayout(false);
			this.grbChilde1.PerformLayout();
			this.ResumeLayout(false);

		}

		private void Initialize()
		{
			// Setting DoubleBuffered cuts flicker when the tab pages and labels repaint.
			DoubleBuffered = true;
			btnReadyDropFolder.Image = NorvaLor.Resources.Folder_Find_2;
			fbdReadyDropFolder.Description = NorvaLor.Resources.READY_DROP_FOLDER_DLG_DESC;

			LoadResources();

			// The services tab is added here, after InitializeComponent, so it follows the three
			// tabs added there.
			this.tcOptions.Controls.Add(this.tabServices);
			// The autostart box is hidden, but its value is still loaded and saved.
			cbRDAutoStart.Visible = false;

			// The error balloon appears after half a second of hovering and stays for ten seconds,
			// with an error icon. SetErrorMark fills in its title and text.
			errorTTip.InitialDelay = 500;
			errorTTip.AutoPopDelay = 10000;
			errorTTip.IsBalloon = true;
			errorTTip.ToolTipIcon = ToolTipIcon.Error;
		}

		private void LoadResources()
		{
			// Every visible caption set in InitializeComponent is overwritten here. The designer
			// strings only show if a resource lookup returns them unchanged.
			tbpAppSett.Text = NorvaLor.Resources.OPTIONS_WINDOW_TAB_APP;
			grpbChildeInChilde3.Text = NorvaLor.Resources.OPTIONS_WINDOW_LOGIN_SETTINGS;
			chkRememberID.Text = NorvaLor.Resources.OPTIONS_WINDOW_REMEMBER_ID_AND_PSWD;
			lnklblForgotPass.Text = NorvaLor.Resources.OPTIONS_WINDOW_FORGOT_PSWD;
			lnklblNewUser.Text = NorvaLor.Resources.OPTIONS_WINDOW_GET_NEW_ACCOUNT;
			chkAutoLogin.Text = NorvaLor.Resources.OPTIONS_WINDOW_AUTO_LOGIN;
			// User ID, password and home-folder labels join name and colon with no space
			// ("{0}{1}"). Port, protocol, priority, make, model and firewall-count labels put a
			// space between them ("{0} {1}").
			lblUserName.Text = String.Format("{0}{1}", NorvaLor.Resources.OPTIONS_WINDOW_USER_ID, NorvaLor.Resources.COLON);
			// The Tag values on the user and password boxes hold their localized field names, the
			// same way txtPort.Tag does.
			cbUserName.Tag = NorvaLor.Resources.OPTIONS_WINDOW_USER_ID;
			tbPassword.Tag = NorvaLor.Resources.OPTIONS_WINDOW_PASSWORD;
			lblPassword.Text = String.Format("{0}{1}", NorvaLor.Resources.OPTIONS_WINDOW_PASSWORD, NorvaLor.Resources.COLON);

			tbpConnSett.Text = NorvaLor.Resources.OPTIONS_WINDOW_CONN_SETTS;
			grbPStngs.Text = NorvaLor.Resources.OPTIONS_WINDOW_PROXY_SETTS;
			btnServer.Text = NorvaLor.Resources.OPTIONS_WINDOW_ADVANCED;
			chbManually.Text = NorvaLor.Resources.OPTIONS_WINDOW_MANUAL_PROXY_SET;
			chbAutoDetect.Text = NorvaLor.Resources.OPTIONS_WINDOW_ENABLE_AUTO_DETECT_PROXY;
			chBoxFRWRD.Text = NorvaLor.Resources.OPTIONS_WINDOW_ENABLE_PORT_FORWARD;
			// txtPort.Tag is read back by ValidtePort and by SetErrorMark's WrongPortLink case. It
			// fills the ERROR_VALUE message, so the warning names the field in the current
			// language.
			txtPort.Tag = NorvaLor.Resources.OPTIONS_WINDOW_FORWARD_PORT;
			// The default port from resources replaces the designer's text. LoadSettings later
			// replaces it again with the saved port.
			txtPort.Text = NorvaLor.Resources.OPTIONS_WINDOW_DEF_PORT_NUM;
			lblPort.Text = String.Format("{0} {1}", NorvaLor.Resources.OPTIONS_WINDOW_PORT, NorvaLor.Resources.COLON);
			lblProtocol.Text = String.Format("{0} {1}", NorvaLor.Resources.OPTIONS_WINDOW_PROTOCOL, NorvaLor.Resources.COLON);
			chbEnableEncr.Text = NorvaLor.Resources.OPTIONS_WINDOW_ENABLE_ENC;

			tbpAdvanced.Text = NorvaLor.Resources.OPTIONS_WINDOW_ADVANCED;
			chbReuseConn.Text = NorvaLor.Resources.OPTIONS_WINDOW_REUSE_CONN;
			chbRescanDevLst.Text = NorvaLor.Resources.OPTIONS_WINDOW_RESCAN_DEVICES;
			lblPriority.Text = String.Format("{0} {1}", NorvaLor.Resources.OPTIONS_WINDOW_PRIORITY, NorvaLor.Resources.COLON);
			grbAdcdChildeView.Text = NorvaLor.Resources.OPTIONS_WINDOW_VIEW_SETTS;
			chbEnableNotify.Text = NorvaLor.Resources.OPTIONS_WINDOW_ENABLE_NOTIFICATION;
			chbEnableFireWall.Text = NorvaLor.Resources.OPTIONS_WINDOW_ENABLE_FIREWALL;
			chbEnableLog.Text = NorvaLor.Resources.OPTIONS_WINDOW_ENABLE_LOG_FILE;

			// services tab
			tabServices.Text = NorvaLor.Resources.OPTIONS_WINDOW_SERVICES;
			grbReadyDrop.Text = NorvaLor.Resources.OPTIONS_WINDOW_READYDROP;
			lblReadyDropFolder.Text = String.Format("{0}{1}", NorvaLor.Resources.OPTIONS_WINDOW_HOME_FLDR, NorvaLor.Resources.COLON);

			tbpFireWall.Text = NorvaLor.Resources.OPTIONS_WINDOW_FIREWALL_SETTS;
			lblNmfr.Text = string.Format("{0} {1}", NorvaLor.Resources.OPTIONS_WINDOW_NUM_FIREWALLS, NorvaLor.Resources.COLON);
			lblModel.Text = string.Format("{0} {1}", NorvaLor.Resources.OPTIONS_WINDOW_MODEL, NorvaLor.Resources.COLON);
			lblMake.Text = string.Format("{0} {1}", NorvaLor.Resources.OPTIONS_WINDOW_MAKE, NorvaLor.Resources.COLON);

			cbRDShortCut.Text = NorvaLor.Resources.OPTIONS_WINDOW_SHORTCUT_CHECKBOX;
			cbRDAutoStart.Text = NorvaLor.Resources.OPTIONS_WINDOW_RD_AUTOSTART;
			this.Text = NorvaLor.Resources.OPTIONS_WINDOW_TITLE;
		}

		/// <summary>
		/// Each ComboBoxMember pairs a localized display Name with a fixed Value. Only the Value is
		/// saved to P2POptions.Make, so a saved make still matches after the language changes.
		/// </summary>
		private void UpdateCBM()
		{
			System.Collections.ArrayList Makes = new System.Collections.ArrayList();
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_ACTIONTEC, "Actiontec"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_DLINK, "D-LINK"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_LINKSYS, "Linksys"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_USROBOTICS, "US Robotics"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_NETGEAR, "Netgear"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_IPTABLES, "IP Tables"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_CISCO, "CISCO"));
			Makes.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_NT_WATCHGUARD, "Watchguard"));

			// DataSource, DisplayMember and ValueMember are set before SelectedValue because
			// WinForms refuses to set SelectedValue on a list control whose ValueMember is empty.
			cbMake.DataSource = Makes;
			cbMake.DisplayMember = "Name";
			cbMake.ValueMember = "Value";
			// Netgear is the default make until a value is chosen. SelectedValue matches the
			// untranslated Value, not the shown Name.
			cbMake.SelectedValue = "Netgear";
		}

		/// <summary>
		/// Name and Value are the same digit strings. SaveSettings stores the Value as FireWallNum,
		/// and LoadSettings can only reselect a saved count that equals one of "1" to "10" exactly.
		/// </summary>
		private void UpdateCBNFW()
		{
			System.Collections.ArrayList QuantNum = new System.Collections.ArrayList();
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("1", "1"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("2", "2"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("3", "3"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("4", "4"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("5", "5"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("6", "6"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("7", "7"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("8", "8"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("9", "9"));
			QuantNum.Add(new RallaLix.Model.utils.UI.ComboBoxMember("10", "10"));

			cbNumFW.DataSource = QuantNum;
			cbNumFW.DisplayMember = "Name";
			cbNumFW.ValueMember = "Value";
			// The firewall count ranges from 1 to 10 and defaults to 1.
			cbNumFW.SelectedValue = "1";
		}

		private void UpdateCBPr()
		{
			System.Collections.ArrayList Prior = new System.Collections.ArrayList();
			Prior.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_PRIORITY_IDLE, "Idle"));
			Prior.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_PRIORITY_NORMAL, "Normal"));
			Prior.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_PRIORITY_HIGH, "High"));
			Prior.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_PRIORITY_RT, "RealTime"));

			cbPriority.DataSource = Prior;
			cbPriority.DisplayMember = "Name";
			cbPriority.ValueMember = "Value";
			// Priority is stored by its untranslated Value, "Idle" through "RealTime", so saved
			// settings stay the same across languages. The default is "High".
			cbPriority.SelectedValue = "High";
		}

		private void UpdateCBPrt()
		{
			System.Collections.ArrayList Prot = new System.Collections.ArrayList();
			// TCP is the only protocol offered, so cbProtocol's SelectedValue is always "TCP" once
			// the list is bound.
			Prot.Add(new RallaLix.Model.utils.UI.ComboBoxMember(NorvaLor.Resources.OPTIONS_WINDOW_TCP, "TCP"));

			// The list is bound without setting SelectedValue, so binding's default current item,
			// the single TCP entry, is what shows.
			cbProtocol.DataSource = Prot;
			cbProtocol.DisplayMember = "Name";
			cbProtocol.ValueMember = "Value";
		}

		/// <summary>
		/// Gives the login box focus and restores the last validated name. OnLoad calls it after
		/// the settings are loaded.
		/// </summary>
		private void UpdateUserChBox()
		{
			// Select is called only while the application tab is showing, so focus is not moved
			// onto a control on a hidden tab page.
			if (tcOptions.SelectedTab == this.tbpAppSett)
			{
				cbUserName.Select();
			}
			if (userId != string.Empty)
			{
				// Setting Text fires cbUserName_TextChanged. That clears the password and refills
				// it only if userId exactly matches a listed user, so the stored name brings its
				// own password with it.
				cbUserName.Text = userId;
			}
		}

		private void CheckCHBoxState()
		{
			// The port box and protocol list are usable only while forwarding is checked. The
			// proxy "Advanced" button is usable only while manual proxy is checked.
			txtPort.Enabled = cbProtocol.Enabled =
				chBoxFRWRD.Checked;
			btnServer.Enabled =
				chbManually.Checked;
		}

		/// <summary>
		/// Checks one login control and returns true for any control other than cbUserName and
		/// tbPassword. On failure it swaps the current marks for the TextBoxIncorrect mark.
		/// </summary>
		private bool ValidateInput(System.Windows.Forms.Control source)
		{
			bool result = true;
			if (source == tbPassword)
			{
				// A password fails when it is empty or StringUtils.VerifyPassword rejects it. Both
				// labels are marked together, since one error state covers ID and password.
				if (!StringUtils.VerifyPassword(source.Text) || StringUtils.IsEmpty(source.Text))
				{
					result = false;

					ResetErrorMark();
					SetErrorMark(LogInError.TextBoxIncorrect);
				}
			}

			// The user name check works like the password one, using VerifyUserName, and needs
			// both a non-empty name and a passing verifier.
			if (source == cbUserName)
			{
				if (!StringUtils.VerifyUserName(source.Text) || StringUtils.IsEmpty(source.Text))
				{
					result = false;

					ResetErrorMark();
					SetErrorMark(LogInError.TextBoxIncorrect);
				}
			}
			// If a caller passes both controls one after the other, the later failure's marks
			// replace the earlier ones, since each failure resets first.
			return result;
		}

		/// <summary>
		/// Returns whether the port text is acceptable, showing marks and a warning on failure.
		/// Callers pass chBoxFRWRD.Checked as enable, so while forwarding is off the port is not
		/// looked at and no mark is touched.
		/// </summary>
		private bool ValidtePort(System.Windows.Forms.TextBox txtBox, bool enable)
		{
			bool result = true;
			if (!enable)
			{
				return true;
			}

			int port;

			try
			{
				// An empty port counts as valid, and so does any port while forwarding is off.
				if (txtBox.Text == string.Empty)
				{
					return true;
				}

				// The MaxLength of 5 limits typed text. For example "6300" passes, "70000" fails
				// the upper bound, and "-1" converts to -1 and fails the lower bound.
				port = System.Convert.ToInt32(txtBox.Text);

				// The accepted range is 0 to 65535 inclusive. Convert.ToInt32 throws on text that
				// is not a number or that overflows, for example "99999999999", and that lands in
				// the catch as a failure.
				if (port < 0 || port > 65535)
				{
					result = false;
				}
			}
			catch
			{
				result = false;
			}
			// A failure marks the port label, then shows a modal warning. The false return lets
			// OnClickOk stop and lets the tab's Validating handler cancel the focus change.
			if (!result)
			{
				ResetErrorMark();
				SetErrorMark(LogInError.WrongPortLink);
				// The message names the field through txtBox.Tag, which LoadResources sets to the
				// localized "forward port" text.
				new RallaLix.Model.utils.UI.SafetyWindowShower<Leaf.Controls.MessageForm>().Show(this,
					RallaLix.Model.utils.UI.TypeIcon.Warning, new object[] {
						NorvaLor.Resources.MSGBOX_CAPTION_VALIDATE,
						string.Format(NorvaLor.Resources.ERROR_VALUE, txtBox.Tag)});
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the ReadyDrop desktop shortcut from the saved folder. SaveSettings calls it
		/// last, after all options are copied, so it sees the new folder and checkbox state.
		/// </summary>
		private void UpdateReadyDropShortCut(string path)
		{
			// delete old shortcuts
			string rdKey = Configuration.GetSpecialFolderPath(
				RallaLix.Model.utils.CSIDL.CSIDL_COMMON_DESKTOPDIRECTORY);
			// The shortcut name is the service-name resource inside the common desktop folder,
			// which is shared by all users. The ".lnk" extension is added when deleting.
			string lnk = System.IO.Path.Combine(rdKey,
				NorvaLor.Resources.READY_DROP_SERVICE_NAME);

			// Any shortcut left from an earlier save is removed first. Because of this, clearing
			// cbRDShortCut or moving the folder leaves no stale shortcut on the common desktop.
			// File.Delete does not throw when the file is absent.
			System.IO.File.Delete(string.Format("{0}.{1}", lnk, "lnk"));

			if (cbRDShortCut.Checked)
			{
				string service = RallaLix.Model.Properties.Settings.Default.RSYNC_NAME;
				// The icon path and a description reading "Location: " plus the folder path go
				// into the shortcut, so hovering it shows where the home folder is.
				string ico = Configuration.GetReadyCloudIconPath();
				string homeFolder = path;
				string lnkDescription = string.Format("Location: {0}", homeFolder);
				// The shortcut is created only when the chosen home folder exists on disk. If it
				// does not, the box stays checked but no shortcut is made.
				if (System.IO.Directory.Exists(homeFolder) && !System.IO.File.Exists(lnk))
				{
					// The using block disposes the shortcut helper right after CreateShortcut,
					// even if that call throws. Such a throw then reaches SaveSettings' empty
					// catch.
					using (LeafShortcut shortcut = new LeafShortcut(homeFolder, lnk, ico, lnkDescription))
					{
						shortcut.CreateShortcut(RallaLix.Properties.Settings.Default.READY_CLOUD_SHORTCUT_ICON);
					}
				}
			}
		}

		#region Errors

		/// <summary>
		/// Puts the user, password and port labels back to normal text colour and regular style,
		/// and drops every tooltip. Each caller runs it before SetErrorMark so old marks never pile
		/// up.
		/// </summary>
		private void ResetErrorMark()
		{
			errorTTip.RemoveAll();
			lblUserName.ForeColor = SystemColors.ControlText;
			// A new Font is built from the label's current font with only the style changed, which
			// keeps family and size intact.
			lblUserName.Font = new System.Drawing.Font(lblUserName.Font, System.Drawing.FontStyle.Regular);
			lblPassword.ForeColor = SystemColors.ControlText;
			lblPassword.Font = new System.Drawing.Font(lblPassword.Font, System.Drawing.FontStyle.Regular);

			lblPort.ForeColor = SystemColors.ControlText;
			// The port label font is rebuilt from lblPassword's font, not its own. It ends up with
			// that label's family and size in regular style.
			lblPort.Font = new System.Drawing.Font(lblPassword.Font, System.Drawing.FontStyle.Regular);
		}

		/// <summary>
		/// Only these three errors change the labels. The tooltip title and text are replaced on
		/// each call.
		/// </summary>
		private void SetErrorMark(LogInError error)
		{
			switch (error)
			{
				// AuthError and TextBoxIncorrect mark the same two labels bold and red. They
				// differ only in the tooltip text: a login failure message versus an invalid ID or
				// password message.
				case LogInError.AuthError:
					lblUserName.ForeColor = System.Drawing.Color.Red;
					lblUserName.Font = new System.Drawing.Font(lblUserName.Font, System.Drawing.FontStyle.Bold);
					lblPassword.ForeColor = System.Drawing.Color.Red;
					lblPassword.Font = new System.Drawing.Font(lblPassword.Font, System.Drawing.FontStyle.Bold);
					errorTTip.ToolTipTitle = NorvaLor.Resources.CAPTION_TB_ID_OR_PASSWORD;
					errorTTip.SetToolTip(lblUserName, NorvaLor.Resources.LOGINERROR_CAPTION);
					errorTTip.SetToolTip(lblPassword, NorvaLor.Resources.LOGINERROR_CAPTION);
					break;
				case LogInError.TextBoxIncorrect:
					lblUserName.ForeColor = System.Drawing.Color.Red;
					lblUserName.Font = new System.Drawing.Font(lblUserName.Font, System.Drawing.FontStyle.Bold);
					lblPassword.ForeColor = System.Drawing.Color.Red;
					lblPassword.Font = new System.Drawing.Font(lblPassword.Font, System.Drawing.FontStyle.Bold);
					errorTTip.ToolTipTitle = NorvaLor.Resources.CAPTION_TB_ID_OR_PASSWORD;
					errorTTip.SetToolTip(lblUserName, NorvaLor.Resources.ERR_TB_ID_OR_PASSWORD);
					errorTTip.SetToolTip(lblPassword, NorvaLor.Resources.ERR_TB_ID_OR_PASSWORD);
					break;
				case LogInError.WrongPortLink:
					lblPort.ForeColor = System.Drawing.Color.Red;
					// The bold port font is built from lblPassword's font, matching the reset in
					// ResetErrorMark, so the port label switches between the same family and size
					// in both states.
					lblPort.Font = new System.Drawing.Font(lblPassword.Font, System.Drawing.FontStyle.Bold);

					errorTTip.ToolTipTitle = NorvaLor.Resources.MSGBOX_CAPTION_VALIDATE;
					errorTTip.SetToolTip(lblPort,
						string.Format(NorvaLor.Resources.ERROR_VALUE, txtPort.Tag));
					break;
			}
		}
		#endregion

		#region Settings
		//=========================================================	
		private void LoadSettings()
		{
			// Tag doubles as a flag for chBoxFRWRD_CheckedChanged. Setting it to false while the
			// saved value is loaded keeps the port-forwarding warning from popping up. Tag is set
			// back to true right after, so only a change made by the user shows the warning.
			chBoxFRWRD.Tag = (bool)false;
			chBoxFRWRD.Checked = RallaLix.UI.Utils.Options.Instance.P2POptions.PortFrwrd;
			chBoxFRWRD.Tag = (bool)true;
			// With TCP as the only entry, only a saved Protocol of "TCP" matches an item.
			cbProtocol.SelectedValue = RallaLix.UI.Utils.Options.Instance.P2POptions.Protocol;
			txtPort.Text = RallaLix.UI.Utils.Options.Instance.P2POptions.Port;

			chbEnableEncr.Checked = RallaLix.UI.Utils.Options.Instance.P2POptions.Encryption;

			// The saved Priority must equal one of the untranslated Values, "Idle" to "RealTime",
			// to select an item. The same goes for Make and FireWallNum below.
			cbPriority.SelectedValue = RallaLix.UI.Utils.Options.Instance.AppOptions.Priority;

			chbAutoDetect.Checked = RallaLix.UI.Utils.Options.Instance.ProxyOptions.AutodetectProxy;
			chbManually.Checked = RallaLix.UI.Utils.Options.Instance.ProxyOptions.ManuallyDetectProxy;

			chbEnableFireWall.Checked = RallaLix.UI.Utils.Options.Instance.P2POptions.EnableFireWall;
			cbMake.SelectedValue = RallaLix.UI.Utils.Options.Instance.P2POptions.Make;
			txtModel.Text = RallaLix.UI.Utils.Options.Instance.P2POptions.Model;
			cbNumFW.SelectedValue = RallaLix.UI.Utils.Options.Instance.P2POptions.FireWallNum;
			// The checkboxes here are filled from the Options singleton. SaveSettings writes the
			// same fields back in the same groups.
			chbEnableNotify.Checked = RallaLix.UI.Utils.Options.Instance.AppOptions.EnableNotification;

			chbRescanDevLst.Checked = RallaLix.UI.Utils.Options.Instance.P2POptions.EnableRescanDevLst;
			chbReuseConn.Checked = RallaLix.UI.Utils.Options.Instance.P2POptions.EnableReuseConn;

			// The read-only folder box shows the saved path directly. btnReadyDropFolder_Click is
			// the only place that changes it later.
			tbReadyDropFolder.Text = RallaLix.UI.Utils.Options.Instance.AppOptions.ReadyDropFolder;
			cbRDShortCut.Checked = RallaLix.UI.Utils.Options.Instance.AppOptions.EnableReadyDropFolder;
			cbRDAutoStart.Checked = RallaLix.UI.Utils.Options.Instance.AppOptions.AutoStartReadyDrop;

			chkAutoLogin.Checked = RallaLix.UI.Utils.Options.Instance.AppOptions.AutoAuthorization;

			chbEnableLog.Checked = RallaLix.UI.Utils.Options.Instance.AppOptions.EnableLogFile;

			// The version label reads "Ver. " followed by CurrentVersion from the Configuration
			// singleton. It is set on each load and never saved.
			lblVersion.Text = String.Format("Ver. {0}", RallaLix.Model.utils.Configuration.Instance.BriroTec.CurrentVersion);
		}
		//=========================================================	
		private void SaveSettings()
		{
			try
			{
				//=========================================================	
				RallaLix.UI.Utils.Options.Instance.P2POptions.PortFrwrd = chBoxFRWRD.Checked;
				// SelectedValue is null if no protocol is selected. ToString then throws, and the
				// empty catch skips every assignment after this one.
				RallaLix.UI.Utils.Options.Instance.P2POptions.Protocol = cbProtocol.SelectedValue.ToString();
				// The port is stored as the raw text, including an empty string, which ValidtePort
				// accepts.
				RallaLix.UI.Utils.Options.Instance.P2POptions.Port = txtPort.Text;
				RallaLix.UI.Utils.Options.Instance.AppOptions.Priority = cbPriority.SelectedValue.ToString();
				RallaLix.UI.Utils.Options.Instance.ProxyOptions.AutodetectProxy = chbAutoDetect.Checked;
				RallaLix.UI.Utils.Options.Instance.ProxyOptions.ManuallyDetectProxy = chbManually.Checked;
				RallaLix.UI.Utils.Options.Instance.P2POptions.Encryption = chbEnableEncr.Checked;
				RallaLix.UI.Utils.Options.Instance.P2POptions.EnableFireWall = chbEnableFireWall.Checked;
				RallaLix.UI.Utils.Options.Instance.P2POptions.Make = cbMake.SelectedValue.ToString();
				RallaLix.UI.Utils.Options.Instance.P2POptions.Model = txtModel.Text;
				RallaLix.UI.Utils.Options.Instance.P2POptions.FireWallNum = cbNumFW.SelectedValue.ToString();
				RallaLix.UI.Utils.Options.Instance.AppOptions.EnableNotification = chbEnableNotify.Checked;
				RallaLix.UI.Utils.Options.Instance.P2POptions.EnableRescanDevLst = chbRescanDevLst.Checked;
				RallaLix.UI.Utils.Options.Instance.P2POptions.EnableReuseConn = chbReuseConn.Checked;
				//=========================================================		
				RallaLix.UI.Utils.Options.Instance.AppOptions.ReadyDropFolder = tbReadyDropFolder.Text;
				RallaLix.UI.Utils.Options.Instance.AppOptions.EnableReadyDropFolder = cbRDShortCut.Checked;
				RallaLix.UI.Utils.Options.Instance.AppOptions.AutoStartReadyDrop = cbRDAutoStart.Checked;
				//=========================================================		
				RallaLix.UI.Utils.Options.Instance.AppOptions.AutoAuthorization = chkAutoLogin.Checked;
				// LastAuthorizedUser is whatever sits in the user box when OK passes, including an
				// empty string when no user was typed.
				RallaLix.UI.Utils.Options.Instance.AppOptions.LastAuthorizedUser = cbUserName.Text;
				//=========================================================		
				RallaLix.UI.Utils.Options.Instance.AppOptions.EnableLogFile = chbEnableLog.Checked;
				// The shortcut is updated inside the try, after every option is copied. A file
				// error is swallowed there, and SaveOptions in the finally block still runs.
				UpdateReadyDropShortCut(RallaLix.UI.Utils.Options.Instance.AppOptions.ReadyDropFolder);
				//=========================================================	
			}
			catch
			{
			}
			finally
			{
				// Options are written in the finally block. Any assignment that throws above, for
				// example a null SelectedValue, is swallowed and whatever was already copied still
				// gets saved.
				RallaLix.UI.Utils.Options.Instance.SaveOptions();
			}
		}

		#endregion
		
		/// <summary>
		/// Shows the form modally with one tab chosen and one error mark set in advance. It returns
		/// the DialogResult that OnClickOk or OnClickCancel sets.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowDialog(
			System.Windows.Forms.IWin32Window owner,
			TabFocus tbFocus, LogInError icon)
		{
			// Old marks are cleared first, so only the error passed in stays visible. A LogInError
			// value without a case in SetErrorMark leaves the labels plain.
			ResetErrorMark();
			SetErrorMark(icon);
			// Each TabFocus value selects at most one tab. Any other value keeps the tab that was
			// selected last.
			if (tbFocus == TabFocus.AppSett)
			{
				this.tcOptions.SelectedTab = this.tbpAppSett;
			}
			if (tbFocus == TabFocus.ConnSetts)
			{
				this.tcOptions.SelectedTab = this.tbpConnSett;
			}
			if (tbFocus == TabFocus.FWSetts)
			{
				this.tcOptions.SelectedTab = this.tbpFireWall;
			}



			// Without an owner the dialog centers on the screen. With one it centers on the parent
			// window.
			if (owner == null)
			{
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				return this.ShowDialog();
			}
			else
			{
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				return this.ShowDialog(owner);
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Reads the live box text, not the userId field, so before OK it can hold a name that has
		/// not been validated.
		/// </summary>
		public string UserId
		{
			get
			{
				return this.cbUserName.Text;
			}
		}

		/// <summary>
		/// Like UserId, this returns the current box text, which the name handlers may have filled
		/// from the user list.
		/// </summary>
		public string Password
		{
			get
			{
				return this.tbPassword.Text;
			}
		}

		public bool AutoLogin
		{
			get
			{
				return chkAutoLogin.Checked;
			}
		}

		/// <summary>
		/// Initialize also sets this box to true whenever it gets a non-empty last user.
		/// </summary>
		public bool RememberId
		{
			set
			{
				chkRememberID.Checked = value;
			}
			get
			{
				return chkRememberID.Checked;
			}
		}


		#endregion

		#region Handles
		//=========================================================
		protected override void OnClickOk()
		{
			// The port is checked before the login fields, so a bad port blocks the dialog even
			// when the login fields are fine.
			bool result = ValidtePort(txtPort, this.chBoxFRWRD.Checked);
			// The login fields are checked only when a user name was typed. An empty name lets the
			// dialog close with just the port checked. The && chain stops at the first failure, so
			// only one error mark is shown.
			if (cbUserName.Text != string.Empty)
			{
				result = result && ValidateInput(cbUserName);
				result = result && ValidateInput(tbPassword);
			}
			if (!result)
			{
				return;
			}
			// userId is updated only after validation passes. UpdateUserChBox shows this value
			// when the form next loads.
			userId = cbUserName.Text;
			password = tbPassword.Text;

			// Options are saved before DialogResult is set, so they are already stored when the
			// caller's ShowDialog returns.
			SaveSettings();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Hide();
		}

		protected override void OnClickCancel()
		{
			// Cancel saves nothing. Because the form is only hidden, the controls keep any unsaved
			// edits until LoadSettings refills the settings controls.
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Hide();
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// Saved options are loaded before the enabled states are set. CheckCHBoxState then
			// reflects the loaded checkboxes, not the designer defaults.
			LoadSettings();

			CheckCHBoxState();

			// Focus moves to the user box only when the application tab is the one on show.
			UpdateUserChBox();
		}
		//=========================================================
		private void chBoxFRWRD_CheckedChanged(object sender, System.EventArgs e)
		{
			// The warning appears only when the box becomes checked and Tag is a true bool. A null
			// Tag skips the warning, so the null test must stay ahead of the cast.
			if (((System.Windows.Forms.CheckBox)sender).Checked &&
				((System.Windows.Forms.CheckBox)sender).Tag != null &&
				(bool)((System.Windows.Forms.CheckBox)sender).Tag)
			{
				new RallaLix.Model.utils.UI.SafetyWindowShower<Leaf.Controls.MessageForm>().Show(this,
					RallaLix.Model.utils.UI.TypeIcon.Warning, new object[] {
                        NorvaLor.Resources.DEFAULT_CAPTION, 
                        NorvaLor.Resources.ENABLE_PORT_FORWARDING});
			}
			// This keeps the port controls in step with the box, the same rule CheckCHBoxState
			// applies on load.
			txtPort.Enabled = cbProtocol.Enabled = ((System.Windows.Forms.CheckBox)sender).Checked;
		}

		/// <summary>
		/// Opens the proxy server dialog modally over this form, and its result is not read here.
		/// The button is enabled only while manual proxy is checked.
		/// </summary>
		private void btnServer_Click(object sender, System.EventArgs e)
		{
			new ServerSettings().ShowDialog(this);
		}

		private void chbManually_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same rule as CheckCHBoxState: the server button follows the manual proxy box.
			btnServer.Enabled = ((System.Windows.Forms.CheckBox)sender).Checked;
		}

		/// <summary>
		/// Cancelling Validating keeps focus on the tab until the login fields pass, or until the
		/// user name is empty.
		/// </summary>
		private void tbpAppSett_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool result = true;
			if (cbUserName.Text != string.Empty)
			{
				result = ValidateInput(cbUserName);
				result = result && ValidateInput(tbPassword);
			}
			e.Cancel = !result;
		}

		private void tbpConnSett_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Leaving the connection tab is blocked while forwarding is on and the port is out of
			// range or not a number.
			e.Cancel = !ValidtePort(txtPort, this.chBoxFRWRD.Checked);
		}

		private void cbUserName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cbUserName.SelectedIndex > -1)
			{
				// The cast relies on every list item being a ComboBoxMember, as Initialize builds
				// it. The blank first entry has an empty Tag, so picking it clears the password.
				RallaLix.Model.utils.UI.ComboBoxMember q =
					(RallaLix.Model.utils.UI.ComboBoxMember)cbUserName.Items[cbUserName.SelectedIndex];
				// Choosing a saved user fills in the password stored in that entry's Tag.
				// SelectedIndex is -1 while the text matches no entry.
				tbPassword.Text = q.Tag.ToString();
			}
		}

		private void cbUserName_TextChanged(object sender, System.EventArgs e)
		{
			// The password is cleared on every keystroke and refilled only on an exact,
			// case-sensitive name match. Typing a new name therefore never keeps another user's
			// password.
			tbPassword.Text = string.Empty;
			// The loop does not stop at the first hit. Hashtable keys are unique, so at most one
			// user matches, and empty text matches only the blank entry, which leaves the password
			// empty.
			foreach (RallaLix.Model.utils.UI.ComboBoxMember q in cbUserName.Items)
			{
				if (q.Name == cbUserName.Text)
				{
					tbPassword.Text = q.Tag.ToString();
				}
			}
		}

		private void lnklblNewUser_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The using block disposes the sign-up helper once the dialog is done with it.
			using (RallaLix.UI.Helpers.CreateAccHelper CAH = new RallaLix.UI.Helpers.CreateAccHelper())
			{
				System.Windows.Forms.DialogResult registerDialog = CAH.ShowDialog(null);
				// A connection error sends the user to the connection tab. Otherwise a successful
				// sign-up reloads the user list with the new account selected.
				if (CAH.RegistrationState == client.ui.RegState.ConnectError)
				{
                    tcOptions.SelectedTab = tbpConnSett;
                }
				else
				{
					if (registerDialog == System.Windows.Forms.DialogResult.OK)
					{
						ResetErrorMark();
						// The list is rebuilt from a fresh user table, with the new account as
						// lastUser. Initialize then selects it and turns on "remember my ID".
						Initialize(CAH.UserId, ObdaRa.Utils.DBConnection.Instance.GetUsers());
					}
					// Focus returns to the user box whether sign-up succeeded or was cancelled, as
					// long as there was no connection error.
					cbUserName.Select();
				}
			}
		}

		private void lnklblForgotPass_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			using (RallaLix.UI.Helpers.ForgetAccHelper FAH = new RallaLix.UI.Helpers.ForgetAccHelper())
			{
				// The dialog result is ignored. Only ForgettingState decides whether to jump to
				// the connection tab.
				FAH.ShowDialog(null);
				// The same connection-error handling as for a new account, so the user lands where
				// proxy and port are set.
				if (FAH.ForgettingState == RallaLix.UI.Helpers.ForgetState.ConnectError)
                {
                    tcOptions.SelectedTab = tbpConnSett;
                }
			}
		}

		private void btnReadyDropFolder_Click(object sender, System.EventArgs e)
		{
			// The browser opens at the current folder. Cancelling keeps the previous path. The
			// text box is read-only, so this button is the only way to change it.
			fbdReadyDropFolder.SelectedPath = tbReadyDropFolder.Text;
			System.Windows.Forms.DialogResult dlgBrowseResult = fbdReadyDropFolder.ShowDialog();
			if (dlgBrowseResult == System.Windows.Forms.DialogResult.OK)
			{
				tbReadyDropFolder.Text = fbdReadyDropFolder.SelectedPath;
			}
		}

		/// <summary>
		/// Public entry that binds the user list from a table keyed by user name, with each value
		/// used as that user's password, and selects lastUser. It can be called again, as the
		/// new-account link does.
		/// </summary>
		public void Initialize(string lastUser, System.Collections.Hashtable users)
		{
			System.Collections.ArrayList Users = new System.Collections.ArrayList();
			// The first entry is blank, so the list always offers "no user". Users.Count is
			// therefore at least 1 and the check below always holds.
			Users.Add(new RallaLix.Model.utils.UI.ComboBoxMember(string.Empty, string.Empty, string.Empty));
			foreach (System.Collections.DictionaryEntry de in users)
			{
				// Each user's value from the table becomes the third member of the entry. The name
				// handlers read it back through Tag as that user's password.
				Users.Add(new RallaLix.Model.utils.UI.ComboBoxMember((string)de.Key, de.Key, de.Value));
			}
			try
			{
				// DataSource is cleared before it is rebound, so a list from an earlier call is
				// replaced rather than mixed in. Any error from clearing is ignored.
				cbUserName.DataSource = null;
			}
			catch
			{
			}

			if (Users.Count > 0)
			{
				// DisplayMember is set after DataSource, so the list shows each entry's Name, and
				// ValueMember lets SelectedValue pick a user by key.
				cbUserName.DataSource = Users;
				cbUserName.DisplayMember = "Name";
				cbUserName.ValueMember = "Value";
			}

			// This selects the entry whose Value equals lastUser. A name not in the table leaves
			// whatever SelectedValue resolves to.
			cbUserName.SelectedValue = lastUser;

			// A known last user turns on "remember my ID". An empty one leaves the box as it was.
			if (!RallaLix.Model.utils.StringUtils.IsEmpty(lastUser))
			{
				chkRememberID.Checked = true;
			}
		}
		#endregion	
	}
}
