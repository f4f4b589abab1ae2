/*
 * Shows a modal message dialog for connection failures. The public Show fills the caption, message
 * and optional error text from its Data arguments, picks the icon, runs the dialog modally and
 * stores the outcome in dResult. When a third Data element is passed, the extra info rows appear,
 * Cancel is hidden and OK is centred. ResizeLabel measures the text and passes the size to NewSize
 * or NewSize1, depending on the control's name. Clicking the info link raises SafetyWindowEvent,
 * while clicking the error text opens a second message window.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RallaLix.Model.utils.UI;
using RallaLix.Model.utils;
using RallaLix.Model.Properties;

using Leaf.Controls;
using Leaf.Controls.Utils;
using Leaf.Controls.Drawing;

namespace Leaf.Controls
{
	/// <summary>
	/// Summary description for ConnectionErrorForm.
	/// </summary>
	public class ConnectionErrorForm : BaseMsgForm
	{
		#region Members
		/// <summary>
		/// Read-only, borderless, multiline TextBox so a long message can scroll instead of being
		/// clipped; NewSize turns on its vertical scrollbar when the text is taller than the box.
		/// </summary>
		protected System.Windows.Forms.TextBox lblMessage;
		protected System.Windows.Forms.PictureBox pctrBox;
		protected System.Windows.Forms.Button btnOK;
		protected System.Windows.Forms.Label lblMoreInfo;
		protected System.Windows.Forms.LinkLabel linklblMoreInfo;
		/// <summary>
		/// Starts only 2 pixels tall; NewSize1 grows it to the measured text height and pushes the
		/// form and buttons down by the same amount.
		/// </summary>
		protected LinkLabelHotErrors lblErrorCode;
		protected System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		protected System.ComponentModel.Container components = null;
		#endregion

		#region Events
		/// <summary>
		/// Backing delegate for the overridden event; it is raised only from the linklblMoreInfo
		/// click handler.
		/// </summary>
		private EventHandler eSafetyWindowEvent;
		public override event EventHandler SafetyWindowEvent
		{
			add { eSafetyWindowEvent += value; }
			remove { eSafetyWindowEvent -= value; }
		}
		#endregion

		#region Constructor
		public ConnectionErrorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			LoadResources();

			// dResult is filled by the public Show, which also returns it.
			dResult = new DialogResultExt<object>();
		}
		#endregion

		#region Protected Routines
		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);
		}

		/// <summary>
		/// Escape reaches the form even when a child control has focus, because InitializeComponent
		/// sets KeyPreview to true.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if ( e.KeyChar == (char)Keys.Escape )
				this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			// Removing a freshly created delegate works because delegates compare equal by target
			// and method, which detaches the handlers attached in InitializeComponent.
			this.linklblMoreInfo.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linklblMoreInfo_LinkClicked);
			this.Closed -= new EventHandler(this.ConnectionErrorForm_Closed);
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.TextBox();
			this.pctrBox = new System.Windows.Forms.PictureBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.lblMoreInfo = new System.Windows.Forms.Label();
			this.linklblMoreInfo = new System.Windows.Forms.LinkLabel();
			this.lblErrorCode = new LinkLabelHotErrors();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
			this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblMessage.Location = new System.Drawing.Point(48, 8);
			this.lblMessage.Multiline = true;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.ReadOnly = true;
			this.lblMessage.Size = new System.Drawing.Size(336, 60);
			this.lblMessage.TabIndex = 9;
			this.lblMessage.Text = "";
			// 
			// pctrBox
			// 
			this.pctrBox.Location = new System.Drawing.Point(8, 8);
			this.pctrBox.Name = "pctrBox";
			this.pctrBox.Size = new System.Drawing.Size(32, 32);
			this.pctrBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctrBox.TabIndex = 8;
			this.pctrBox.TabStop = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(244, 125);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(62, 20);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			// 
			// lblMoreInfo
			// 
			this.lblMoreInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblMoreInfo.Location = new System.Drawing.Point(48, 72);
			this.lblMoreInfo.Name = "lblMoreInfo";
			this.lblMoreInfo.Size = new System.Drawing.Size(336, 16);
			this.lblMoreInfo.TabIndex = 10;
			// 
			// linklblMoreInfo
			// 
			this.linklblMoreInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.linklblMoreInfo.Location = new System.Drawing.Point(46, 86);
			this.linklblMoreInfo.Name = "linklblMoreInfo";
			this.linklblMoreInfo.Size = new System.Drawing.Size(336, 16);
			this.linklblMoreInfo.TabIndex = 11;
			this.linklblMoreInfo.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
			this.linklblMoreInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linklblMoreInfo_LinkClicked);
			// 
			// lblErrorCode
			// 
			this.lblErrorCode.BackColor = System.Drawing.Color.Transparent;
			this.lblErrorCode.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblErrorCode.Location = new System.Drawing.Point(42, 112);
			this.lblErrorCode.Name = "lblErrorCode";
			this.lblErrorCode.Size = new System.Drawing.Size(340, 2);
			this.lblErrorCode.TabIndex = 12;
			this.lblErrorCode.TabStop = true;
			this.lblErrorCode.Text = "";
			this.lblErrorCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblErrorCode.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
			this.lblErrorCode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblErrorCode_LinkClicked);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(308, 125);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(62, 20);
			this.btnCancel.TabIndex = 13;
			this.btnCancel.Text = "Cancel";
			// 
			// ConnectionErrorForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(402, 161);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblErrorCode);
			this.Controls.Add(this.linklblMoreInfo);
			this.Controls.Add(this.lblMoreInfo);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.pctrBox);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectionErrorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Connection Error";
			this.Closed += new EventHandler(this.ConnectionErrorForm_Closed);
			this.ResumeLayout(false);
		}
		#endregion

		#region Routines
		/// <summary>
		/// The form disposes itself once closed, so each dialog needs a new instance.
		/// </summary>
		private void ConnectionErrorForm_Closed(object sender, EventArgs e)
		{
			Dispose(true);
		}

		private void linklblMoreInfo_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The null check skips raising the event when there are no subscribers; the link label
			// is passed as the sender.
			if ( eSafetyWindowEvent != null )
				eSafetyWindowEvent(this.linklblMoreInfo, (EventArgs)e);
		}

		private void lblErrorCode_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Shows a separate alert with a fixed resource caption and text, whatever lblErrorCode
			// currently displays.
			SafetyWindowShower<MessageForm> currentShower = new SafetyWindowShower<MessageForm>();
			currentShower.Show(this, TypeIcon.Alert, NorvaLor.Resources.CONNECTION_ERROR_CAPTION, NorvaLor.Resources.ERROR_10060);
		}

		/// <summary>
		/// Runs from the constructor after InitializeComponent, so every control it sets already
		/// exists.
		/// </summary>
		protected void LoadResources()
		{
			this.Text = NorvaLor.Resources.CONNECTION_ERROR_CAPTION;
			this.lblMoreInfo.Text = NorvaLor.Resources.CONNECTION_ERROR_DLG_INFO;
			this.linklblMoreInfo.Text = Settings.Default.LINK_MAIN_APP;

			this.Icon = (Icon) Tools.GetIconNewSize( NorvaLor.Resources.logged, Settings.Default.LOGGEDIN_ICON_16 );
            
			this.btnOK.Text		= NorvaLor.Resources.BTNOK;
			this.btnCancel.Text = NorvaLor.Resources.BTNCANCEL;
		}

		/// <summary>
		/// Estimates the wrapped line count. For example, with a width of 336, a line measuring 700
		/// px gives 700/336 = 2.08, which is above Convert.ToInt32(2.08) = 2, so it counts as 3
		/// lines; a line measuring exactly 672 px counts as 2.
		/// </summary>
		protected void ResizeLabel(string text, Control control)
		{
			string[] subStrings = GetSubString( text );

			Graphics currentGraph = control.CreateGraphics();
			Size newSize = new Size(0,0);

			int lines = subStrings.Length;
			ArrayList linesToConvert = new ArrayList();

			foreach ( string subString in subStrings )
			{
				int measure =  Convert.ToInt32( currentGraph.MeasureString( subString, control.Font ).Width);
				// Only lines wider than the control are counted again by their wrapped length.
				if ( control.Width < measure )
					linesToConvert.Add( measure );
			}

			int convertLines = 0;
			foreach ( int line in linesToConvert )
			{
				double resLines = Convert.ToDouble( line ) / Convert.ToDouble( control.Width );
				if ( resLines > Convert.ToDouble( Convert.ToInt32( resLines ) ) )
					convertLines = convertLines + Convert.ToInt32( resLines ) + 1;
				else
					convertLines = convertLines + Convert.ToInt32( resLines );
			}

			// Each wide line's single count is replaced by its wrapped count: 3 lines, one of
			// which wraps into 3, gives 3 - 1 + 3 = 5.
			lines = lines - linesToConvert.Count + convertLines;

			SizeF	fontSize   = currentGraph.MeasureString( subStrings[0] , control.Font );

			// Height is the line count times the height of the first line; width is the first
			// line's width plus 2, capped at the control width.
			newSize.Height = lines * Convert.ToInt32( fontSize.Height );
			if ( fontSize.Width < control.Width )
				newSize.Width = Convert.ToInt32( fontSize.Width + 2 );
			else
				newSize.Width = control.Width;

			linesToConvert.Clear();
			currentGraph.Dispose();
			ArrayClear( subStrings );

			// Routing depends on the Name strings, so renaming either control stops it from being
			// resized.
			if ( control.Name == "lblMessage" )
				NewSize( newSize );

			if ( control.Name == "lblErrorCode" )
				NewSize1( newSize );
		}

		protected override void NewSize(Size newSize)
		{
			this.SuspendLayout();	

			// The message box keeps its size and only gains a scrollbar.
			if ( lblMessage.Height < newSize.Height )
				lblMessage.ScrollBars = ScrollBars.Vertical;	

			this.ResumeLayout( false );
		}

		protected void NewSize1(Size newSize)
		{
			// With a new height of 30 and the current height of 2, the delta is 28: the form grows
			// by 28 and the buttons move from Y 125 to 153. Measuring from the designer Y of 125
			// keeps repeated calls from stacking the offset.
			int resultHeight = newSize.Height - lblErrorCode.Height;

			this.SuspendLayout();

			lblErrorCode.Height = newSize.Height;

			lblErrorCode.Width =  newSize.Width;
			
			this.Height += resultHeight;
	
			btnOK.Location = new Point( btnOK.Location.X , 125 + resultHeight ); 
			btnCancel.Location = new Point( btnCancel.Location.X , 125 + resultHeight ); 

			this.ResumeLayout( false );
		}

		protected void CenterButton()
		{
			// Centres OK horizontally using integer halves and leaves Y unchanged.
			btnOK.Location = new Point( ( Convert.ToInt32( this.ClientSize.Width / 2 ) - Convert.ToInt32( btnOK.Size.Width / 2 ) ) , btnOK.Location.Y );
		}

		/// <summary>
		/// Expects strings in the order caption, message, error text; non-string elements fail the
		/// casts.
		/// </summary>
		protected void InitializeTextBoxes( params object[] Data )
		{
			if ( Data.Length > 0 && !StringUtils.IsEmpty( (string)Data[0] ) )
				this.Text = (string)Data[0];

			if ( Data.Length > 1 && !StringUtils.IsEmpty( (string)Data[1] ) )
			{
				// Resizing runs before the text is assigned so NewSize can compare heights.
				this.ResizeLabel( (string)Data[1], this.lblMessage);
				this.lblMessage.Text = (string)Data[1];
			}

			// The info rows show whenever a third element exists, even an empty one; its text is
			// applied only when it is non-empty.
			lblErrorCode.Visible = linklblMoreInfo.Visible = lblMoreInfo.Visible = false;
			if ( Data.Length > 2 )
			{
				lblErrorCode.Visible = linklblMoreInfo.Visible = lblMoreInfo.Visible = true; btnCancel.Visible = false; CenterButton();

				if ( !StringUtils.IsEmpty( (string)Data[2] ) )
				{
					this.ResizeLabel( (string)Data[2], this.lblErrorCode);
					this.lblErrorCode.Text = (string)Data[2];
				}
			}
		}

		protected void InitializeImage( TypeIcon iCon ) 
		{
			System.Drawing.Bitmap img = null;
			// An unrecognised icon leaves the picture box unchanged.
			if ( iCon.Equals( TypeIcon.Alert ) )
				img = NorvaLor.Resources.Message_Window_Warning;
			else if ( iCon.Equals( TypeIcon.Information ) )
				img = NorvaLor.Resources.Message_Window_Message;
			else if ( iCon.Equals( TypeIcon.Stop ) )
				img = NorvaLor.Resources.Message_Window_Error;
			if ( img != null )
				this.pctrBox.Image = img;
		}

		protected DialogResult Show( IWin32Window owner )
		{
			DialogResult result = DialogResult.None;
			
			// The dialog centres on the owner only when the owner is a visible Form, and it
			// reactivates that owner after the dialog closes.
			if ( owner != null && owner is Form )
			{
				if ( ((Form)owner).Visible == true )
					this.StartPosition = FormStartPosition.CenterParent;
			}

			result = base.ShowDialog( owner ); 

			if ( owner != null && owner is Form )
				((Form)owner).Activate();

			return result;
		}
		#endregion

		#region Public Routines
		public override IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data)
		{
			// Escape and Cancel both resolve through this button, and the text and image are
			// prepared before the modal call blocks.
			this.CancelButton = this.btnCancel;
			this.InitializeTextBoxes( Data );
			this.InitializeImage( iCon );
			((DialogResultExt<object>)dResult).DialogResult = Show( oWner );
			return (DialogResultExt<object>)dResult;
		}
		#endregion
	}
}
