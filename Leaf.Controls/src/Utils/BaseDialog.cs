/*
 * Builds a fixed-size dialog with a stretched sidebar picture, a content panel docked right, and
 * OK and Cancel buttons, then replaces the image, icon and button captions from resources. Form
 * and button events pass through private handlers to protected virtual hooks that a derived class
 * can override to change OK, Cancel, load and close behaviour. Show centers the dialog on a
 * visible owner form, runs it modally and wraps the result with no data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using RallaLix.Model.utils.UI;
using Leaf.Controls.Drawing;

namespace Leaf.Controls.Utils
{
	/// <summary>
	/// A base class for dialogs with a standard look.
	/// </summary>
	public class BaseDialog : Form, IBaseWindow
	{
		#region Variables

		protected Button btnCancel;
		protected Button btnNext;
		protected GroupBox grpBxMain;
		protected PictureBox pboxSidebar;
		protected Panel pnlMain;
		protected System.ComponentModel.Container components = null; //Required designer variable.
        
		#endregion Variables

		#region Constructor, Destructor

		public BaseDialog()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it sets properties on controls created
			// there.
			LoadResources();
		}

		#region Win32 Interop

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
		}

		#endregion Win32 Interop

		#region Events

		#region KeyPress

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// 27 is the Escape character. KeyPreview is set, so the form sees it before the
			// focused control does.
			if (e.KeyChar == 27)//--- esc
				Close();
		}

		#endregion KeyPress

		#endregion Events

		#endregion Constructor, Destructor

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on an explicit Dispose, not during finalization.
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion Dispose

		#region Initialization

		/// <summary>
		/// pnlMain is docked right at 359 wide and the sidebar fills what remains of the group box;
		/// the negative group box location moves its top and left edges outside the client area.
		/// Cancel skips validation, so it works even when the focused control holds invalid input.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.grpBxMain = new System.Windows.Forms.GroupBox();
			this.pboxSidebar = new System.Windows.Forms.PictureBox();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.grpBxMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(345, 276);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(62, 20);
			this.btnCancel.TabIndex = 60;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancelClick);
			// 
			// btnNext
			// 
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNext.Location = new System.Drawing.Point(272, 276);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(62, 20);
			this.btnNext.TabIndex = 50;
			this.btnNext.Text = "OK";
			this.btnNext.Click += new System.EventHandler(this.btnOkClick);
			// 
			// grpBxMain
			// 
			this.grpBxMain.Controls.Add(this.pboxSidebar);
			this.grpBxMain.Controls.Add(this.pnlMain);
			this.grpBxMain.Location = new System.Drawing.Point(-3, -17);
			this.grpBxMain.Name = "grpBxMain";
			this.grpBxMain.Size = new System.Drawing.Size(430, 279);
			this.grpBxMain.TabIndex = 14;
			this.grpBxMain.TabStop = false;
			// 
			// pboxSidebar
			// 
			this.pboxSidebar.BackColor = System.Drawing.SystemColors.Control;
			this.pboxSidebar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pboxSidebar.Location = new System.Drawing.Point(3, 16);
			this.pboxSidebar.Name = "pboxSidebar";
			this.pboxSidebar.Size = new System.Drawing.Size(65, 260);
			this.pboxSidebar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pboxSidebar.TabIndex = 2;
			this.pboxSidebar.TabStop = false;
			// 
			// pnlMain
			// 
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlMain.Location = new System.Drawing.Point(68, 16);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(359, 260);
			this.pnlMain.TabIndex = 0;
			// 
			// BaseDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(420, 306);
			this.Controls.Add(this.grpBxMain);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BaseDialog";
			this.Load += new System.EventHandler(this.FormLoad);
			this.Closed += new System.EventHandler(this.FormClosed);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormClosing);
			this.grpBxMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pboxSidebar)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion Initialization

		#region Primary Methods

		/// <summary>
		/// Overwrites the "OK" and "Cancel" captions set in InitializeComponent, so the resource
		/// strings are what appears.
		/// </summary>
		private void LoadResources()
		{
			this.pboxSidebar.Image = NorvaLor.Resources.Dialog_Box_Picture_Dialog;
			this.Icon = Tools.GetIconNewSize(NorvaLor.Resources.logged, RallaLix.Model.Properties.Settings.Default.LOGGEDIN_ICON_16);
			this.btnNext.Text = NorvaLor.Resources.BTNOK;
			this.btnCancel.Text = NorvaLor.Resources.BTNCANCEL;
		}

		/// <summary>
		/// By default this only closes. The OK button has no DialogResult, so a modal dialog closed
		/// here reports Cancel unless an override sets DialogResult first.
		/// </summary>
		protected virtual void OnClickOk()
		{
			Close();
		}
		
		/// <summary>
		/// The Cancel button already carries DialogResult.Cancel, so a modal dialog reports Cancel
		/// when closed here.
		/// </summary>
		protected virtual void OnClickCancel()
		{
			Close();
		}

		protected virtual void OnLoad()
		{
		}

		protected virtual void OnClosed()
		{
		}

		/// <summary>
		/// Asked on every close attempt, including Escape and the title bar.
		/// </summary>
		protected virtual bool OnClosing()
		{
			return true;
		}
		
		#endregion Primary Methods

		#region Handlers

		private void btnOkClick(object sender, System.EventArgs e)
		{
			OnClickOk();
		}

		private void FormLoad(object sender, System.EventArgs e)
		{
			OnLoad();
		}

		private void btnCancelClick(object sender, System.EventArgs e)
		{
			OnClickCancel();
		}


		private void FormClosed(object sender, System.EventArgs e)
		{
			OnClosed();
		}

		private void FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Returning false from OnClosing cancels the close; the default allows it.
			e.Cancel = !OnClosing();
		}

		#endregion Handlers

		#region Public Events
		public virtual event System.EventHandler SafetyWindowEvent;
		#endregion

		#region IBaseWindow Members
		public IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data)
		{
			// Centers only when the owner is a visible Form; otherwise the start position stays as
			// set.
			if (oWner != null && oWner is Form && ((Form)oWner).Visible)
				this.StartPosition = FormStartPosition.CenterParent;

			// ShowDialog blocks until the dialog closes; its result is wrapped with null data.
			return new DialogResultExt<object>(this.ShowDialog(oWner), null);
		}
		#endregion
	}
}
