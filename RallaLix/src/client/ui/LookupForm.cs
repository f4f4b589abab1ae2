/*
 * Runs a contact lookup on a thread-pool worker and steps the user through tab pages: progress, a
 * results list, a not-found page offering another lookup, or an email entry page. The ShowDialog
 * overloads fill lcontact from the patterns for the chosen lookup type and keep the owner as
 * ILookupContainer. Load shows the progress page and queues RunLookUp, which queries the service
 * and passes the results to LookUpSuccessed; that method moves to the UI thread, fills the list
 * and picks the next page. regPage records the current page and decides what the Select button
 * does. The close box, Escape and Cancel are ignored while the progress page is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

// internal classes
using client.ui;

// via code
using System.Drawing;
using System.Threading;

using RallaLix.Model.utils;
using RallaLix.UI.Utils.Collections;
using RallaLix.VellaVel;
using Leaf.Controls;
using RallaLix.Model.utils.UI;

namespace client.ui
{
	/// <summary>
	/// Summary description for LookupForm.
	/// </summary>
	public class LookupForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Win32 window message and system command codes, compared against incoming messages in
		/// WndProc.
		/// </summary>
		private const int WM_CLOSE = 0x0010;
		private const int WM_QUERYENDSESSION = 0x0011;
		private const int WM_ENDSESSION = 0x0016;
		private const int WM_SYSCOMMAND = 0x0112;
		private const int SC_CLOSE = 0xF060;

		private System.Windows.Forms.ListView lookupList;
		private System.Windows.Forms.ColumnHeader chFirstName;
		private System.Windows.Forms.ColumnHeader chLastName;
		private System.Windows.Forms.ColumnHeader chUser;
		private System.Windows.Forms.ColumnHeader chEmail;
		private System.Windows.Forms.Button btnSelect, btnClose;
		private TabControlExt tbLookUp;
		private TabPage tpProgress;
		private TabPage tpSelect;
		private TabPage tpSEmail;
		private Label lbText;
		private Label lblEmailMessage, lblEmail, lblExplain;
		private TextBox tbEmail;
		private ProgressBar prBar;
		private System.Windows.Forms.GroupBox grpBox;
		private LookUpPage regPage;
		private ColumnHeader chUserSt;
		/// <summary>
		/// The owner form passed to ShowDialog; its OnLookup receives the chosen or typed contact
		/// and decides the dialog result.
		/// </summary>
		private ILookupContainer lookUpCont;
		private LookUpType lookupType = LookUpType.UserId;
		/// <summary>
		/// Set only by the ShowDialog overload that takes a network collection; null otherwise.
		/// </summary>
		private NetworkHelperCollection networks;

		/// <summary>
		/// Search criteria filled by ShowDialog, where only the fields for the lookup type are set
		/// and the others are null. UpdateTabPage also reads it to build its messages.
		/// </summary>
		private Contact lcontact = new Contact();		

		public LookupForm()
		{
			InitializeComponent();			
		}

		/// <summary>
		/// Unhooks the handlers wired in InitializeComponent and empties the list before base
		/// disposal. PreCloseForm also calls it when a close or session-end message arrives.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.lookupList.SelectedIndexChanged -= new System.EventHandler(this.lookupList_SelectedIndexChanged);
			this.btnSelect.Click -= new System.EventHandler(this.btnSelect_Click);
			this.btnClose.Click -= new System.EventHandler(this.btnClose_Click);
			this.Load -= new System.EventHandler(this.LookupResults_Load);

			lookupList.Items.Clear();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Windows uses the low four bits of WParam internally, so the value is masked with 0xfff0
		/// before comparing with SC_CLOSE. The close box is swallowed only while the progress page
		/// is shown.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// prevent for close form by close button
			if (m.Msg == WM_SYSCOMMAND)
				if ((((int)((IntPtr)m.WParam) & 0xfff0)) == SC_CLOSE &&
					VrfyCancelButtonClick())
						// do nothing
						return;

			// On close or session-end messages the form disposes itself before default handling.
			// PreCloseForm swallows any exception from that.
			if (m.Msg == WM_QUERYENDSESSION
				|| m.Msg == WM_ENDSESSION
				|| m.Msg == WM_CLOSE)
					PreCloseForm();

			base.WndProc (ref m);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// 27 is Escape. KeyPreview is set, so the form sees the key before its child controls.
			if(e.KeyChar == 27)
			{
				Cancel();
			}
		}

		private void InitializeComponent()
		{
			this.lookupList = new System.Windows.Forms.ListView();
			this.chFirstName = new System.Windows.Forms.ColumnHeader();
			this.chLastName = new System.Windows.Forms.ColumnHeader();
			this.chUser = new System.Windows.Forms.ColumnHeader();
			this.chEmail = new System.Windows.Forms.ColumnHeader();
			this.chUserSt = new System.Windows.Forms.ColumnHeader();

			this.btnSelect = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.prBar = new System.Windows.Forms.ProgressBar();
			this.lbText = new System.Windows.Forms.Label();
			this.tbLookUp = new TabControlExt();
			this.tpProgress = new System.Windows.Forms.TabPage();
			this.tpSelect = new System.Windows.Forms.TabPage();
			this.tpSEmail = new System.Windows.Forms.TabPage();
			this.lblExplain = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblEmailMessage = new System.Windows.Forms.Label();
			this.tbEmail = new System.Windows.Forms.TextBox();
			this.grpBox=new System.Windows.Forms.GroupBox();
			this.tbLookUp.SuspendLayout();
			this.tpProgress.SuspendLayout();
			this.tpSelect.SuspendLayout();
			this.tpSEmail.SuspendLayout();
			this.SuspendLayout();
			// lookupList
			this.lookupList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.chFirstName,
																						 this.chLastName,
																						 this.chUser,
																						 this.chEmail,
																						 this.chUserSt});
			this.lookupList.FullRowSelect=true;
			this.lookupList.Location = new System.Drawing.Point(8, 8);
			this.lookupList.MultiSelect = false;
			this.lookupList.Name = "lookupList";
			this.lookupList.Size = new System.Drawing.Size(400, 120);
			this.lookupList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lookupList.TabIndex = 0;
			this.lookupList.UseCompatibleStateImageBehavior = false;
			this.lookupList.View=View.Details;			
			this.lookupList.SelectedIndexChanged += new System.EventHandler(this.lookupList_SelectedIndexChanged);
			// chFirstName
			this.chFirstName.Text = "First name";
			this.chFirstName.Width = 90;
			// chLastName
			this.chLastName.Text = "Last name";
			this.chLastName.Width = 90;
			// chUser
			this.chUser.Text = "User ID";
			this.chUser.Width = 90;
			// chEmail
			this.chEmail.Text = "Email Address";
			this.chEmail.Width = 126;
			// chUserSt
			this.chUserSt.Text = "";
			this.chUserSt.Width = 0;
			// btnSelect
			this.btnSelect.FlatStyle=FlatStyle.System;
			this.btnSelect.Location = new System.Drawing.Point(272, 151);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(62, 20);
			this.btnSelect.TabIndex = 1;
			this.btnSelect.Text = "Select";
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// btnClose
			this.btnClose.FlatStyle=FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(336, 151);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(62, 20);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Cancel";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// prBar
			this.prBar.Location = new System.Drawing.Point(32, 72);
			this.prBar.Maximum = 8;
			this.prBar.Minimum = 1;
			this.prBar.Name = "prBar";
			this.prBar.Size = new System.Drawing.Size(352, 23);
			this.prBar.Step = 2;
			this.prBar.TabIndex = 3;
			this.prBar.Value = 1;
			// lbText
			this.lbText.FlatStyle = FlatStyle.Flat;
			this.lbText.Location = new System.Drawing.Point(32, 16);
			this.lbText.Name = "lbText";
			this.lbText.Size = new System.Drawing.Size(352, 40);
			this.lbText.TabIndex = 4;
			this.lbText.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// tbLookUp
			this.tbLookUp.Appearance = TabAppearance.Buttons;
			this.tbLookUp.Controls.Add(this.tpProgress);
			this.tbLookUp.Controls.Add(this.tpSelect);
			this.tbLookUp.Controls.Add(this.tpSEmail);
			this.tbLookUp.Location = new System.Drawing.Point(0, -24);
			this.tbLookUp.Name = "tbLookUp";
			this.tbLookUp.SelectedIndex = 0;
			this.tbLookUp.Size = new System.Drawing.Size(424, 160);
			this.tbLookUp.SizeMode = TabSizeMode.Fixed;
			this.tbLookUp.TabIndex = 5;
			// tpProgress
			this.tpProgress.Controls.Add(this.prBar);
			this.tpProgress.Controls.Add(this.lbText);
			this.tpProgress.Location = new System.Drawing.Point(4, 25);
			this.tpProgress.Name = "tpProgress";
			this.tpProgress.Size = new System.Drawing.Size(416, 131);
			this.tpProgress.TabIndex = 0;
			// tpSelect
			this.tpSelect.Controls.Add(this.lookupList);
			this.tpSelect.Location = new System.Drawing.Point(4, 25);
			this.tpSelect.Name = "tpSelect";
			this.tpSelect.Size = new System.Drawing.Size(416, 131);
			this.tpSelect.TabIndex = 1;
			// tpSEmail
			this.tpSEmail.Controls.Add(this.lblExplain);
			this.tpSEmail.Controls.Add(this.lblEmail);
			this.tpSEmail.Controls.Add(this.lblEmailMessage);
			this.tpSEmail.Controls.Add(this.tbEmail);
			this.tpSEmail.Location = new System.Drawing.Point(4, 25);
			this.tpSEmail.Name = "tpSEmail";
			this.tpSEmail.Size = new System.Drawing.Size(416, 131);
			this.tpSEmail.TabIndex = 2;
			// lblExplain
			this.lblExplain.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblExplain.Location = new System.Drawing.Point(64, 96);
			this.lblExplain.Name = "lblExplain";
			this.lblExplain.Size = new System.Drawing.Size(328, 16);
			this.lblExplain.TabIndex = 3;
			this.lblEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// lblEmail
			this.lblEmail.Location = new System.Drawing.Point(24, 74);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(40, 16);
			this.lblEmail.TabIndex = 2;
			this.lblEmail.Text = "Email: ";
			this.lblEmailMessage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// lblEmailMessage
			this.lblEmailMessage.Location = new System.Drawing.Point(24, 24);
			this.lblEmailMessage.Name = "lblEmailMessage";
			this.lblEmailMessage.Size = new System.Drawing.Size(368, 32);
			this.lblEmailMessage.TabIndex = 1;
			// tbEmail
			this.tbEmail.Location = new System.Drawing.Point(64, 72);
			this.tbEmail.Name = "tbEmail";
			this.tbEmail.Size = new System.Drawing.Size(328, 20);
			this.tbEmail.TabIndex = 0;
			// grpBox
			this.grpBox.Location = new System.Drawing.Point(1, 134);
			this.grpBox.Name = "grpBox";
			this.grpBox.Size = new System.Drawing.Size(423, 4);
			this.grpBox.TabIndex = 6;
			this.grpBox.TabStop = false;
			// LookupForm
			this.AcceptButton = this.btnSelect;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 184);			
			this.Controls.Add(this.tbLookUp);			
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(grpBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;			
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LookupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;			
			this.Text = "Look up results";
			this.Load += new System.EventHandler(LookupResults_Load);
			this.tbLookUp.ResumeLayout(false);
			this.tpProgress.ResumeLayout(false);
			this.tpSelect.ResumeLayout(false);
			this.tpSEmail.ResumeLayout(false);
			this.tpSEmail.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// MultiSelect is off, so only index 0 can be selected. A selected row is painted with the
		/// highlight colour and enables Select. When the selection clears, every row goes back to
		/// the window colour and Select is disabled.
		/// </summary>
		private void lookupList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(lookupList.SelectedIndices.Count > 0)
			{
				SelectItem(lookupList.SelectedIndices[0], true);
				btnSelect.Enabled = true;
			}
			if(lookupList.SelectedIndices.Count == 0)
			{
				for(int i=0; i<lookupList.Items.Count; i++)
				{
					SelectItem(i,false);
				}
				btnSelect.Enabled = false;
			}
		}

		private void SelectItem(int index, bool select)
		{
			// Only an empty list is guarded against; the index itself is not range-checked.
			if(lookupList.Items.Count == 0) return;
			if(select)
			{
				lookupList.Items[index].BackColor = SystemColors.Highlight;				
			}
			else
			{
				lookupList.Items[index].BackColor = SystemColors.Window;			
			}			
		}

		/// <summary>
		/// The lookup runs off the UI thread so the progress page can paint. Every UI update from
		/// the worker goes through InvokeHelper.
		/// </summary>
		private void LookupResults_Load(object sender, System.EventArgs e)
		{	
			UpdateTabPage(LookUpPage.Progress);
			ThreadPool.QueueUserWorkItem(new WaitCallback(RunLookUp), null);			
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Cancel();			
		}


		/// <summary>
		/// Behaviour follows regPage. On Select it builds a contact from the chosen row and sets OK
		/// or Cancel from OnLookup. On None it returns Retry so the caller can look up again. On
		/// Email it validates the typed address first.
		/// </summary>
		private void btnSelect_Click(object sender, System.EventArgs e)
		{
			// select user item
			if(regPage == LookUpPage.Select)
			{
				Contact contact = new Contact();
				contact.fname	= lookupList.SelectedItems[0].SubItems[0].Text;
				contact.lname	= lookupList.SelectedItems[0].SubItems[1].Text;
				// The full username comes from the row's Tag, because the visible column may hold
				// a truncated alias.
				contact.username= lookupList.SelectedItems[0].Tag.ToString();				
				contact.email	= lookupList.SelectedItems[0].SubItems[3].Text;
				// The status is parsed from the zero-width fifth column filled in LookUpSuccessed.
				contact.userStatus = Convert.ToInt32(lookupList.SelectedItems[0].SubItems[4].Text);
				if (lookUpCont.OnLookup(contact))
					this.DialogResult = DialogResult.OK;
				else
					this.DialogResult = DialogResult.Cancel;					
				Close();
				return;
			}
			// not found
			if(regPage == LookUpPage.None)
			{
				this.DialogResult = DialogResult.Retry;
				Close();
				return;
			}
			
			if(regPage == LookUpPage.Email)
			{				
				if(!StringUtils.VerifyEmail(tbEmail.Text))
				{
					// Re-showing the Email page refills the box with the originally searched
					// address, so the invalid text the user typed is replaced.
					UpdateTabPage(LookUpPage.Email);
					SafetyWindowShower<MessageForm> sf =  new SafetyWindowShower<MessageForm>();
					sf.Show(this,
						TypeIcon.Error, NorvaLor.Resources.MSGBOX_CAPTION_VALIDATE, 
						String.Format(NorvaLor.Resources.REGISTRATION_WINDOW_ERR_EMAIL_FORMAT, "Email")
					);					
					return;
				}
				UpdateTabPage(LookUpPage.Progress);
				UpdateProgressBar(true);
				Contact contact = new Contact();

				contact.fname	= "";
				contact.lname	= "";
				contact.username= "";				
				contact.email	= tbEmail.Text;
				contact.userStatus = 1;

				// Here a refusal from OnLookup yields Retry, not Cancel as on the Select page.
				if (lookUpCont.OnLookup(contact))
					this.DialogResult = DialogResult.OK;
				else
					this.DialogResult = DialogResult.Retry;
				Close();
			}
		}

		private void Cancel()
		{
			if(VrfyCancelButtonClick())
				return;

			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Returns true when cancelling must be suppressed, which is only while the progress page
		/// is shown.
		/// </summary>
		private bool VrfyCancelButtonClick()
		{
			if(regPage == LookUpPage.Progress)
				return true;
			return false;
		}

		private void PreCloseForm()
		{
			try
			{
				Dispose(true);
			}
			catch{}
		}

		/// <summary>
		/// Each page sets the visible tab and the labels and enabled state of the two shared
		/// buttons. regPage is updated last, so an unknown value throws before the state changes.
		/// </summary>
		private void UpdateTabPage(LookUpPage newPage)
		{
			switch(newPage)
			{
				case LookUpPage.Progress:					
					// The bar runs from 1 to 8 with step 2. RunLookUp steps twice (1→3→5), and
					// LookUpSuccessed then jumps it to 8.
					prBar.Value = prBar.Minimum;
					tbLookUp.SelectedTab = tpProgress;					
					btnSelect.Enabled = false;					
					btnClose.Enabled = false;
					lbText.Text = NorvaLor.Resources.STRING_HEADBAND_LOOKUP;
					break;
				case LookUpPage.Select:					
					tbLookUp.SelectedTab = tpSelect;
					btnSelect.Enabled = false;
					btnSelect.Text = "Select";
					btnClose.Enabled = true;
					btnClose.Text = "Cancel";
					break;
				case LookUpPage.Email:
					tbLookUp.SelectedTab = tpSEmail;
					btnSelect.Enabled = true;
					btnSelect.Text = "Add";
					btnClose.Enabled = true;
					btnClose.Text = "Cancel";
					lblEmailMessage.Text = String.Format(NorvaLor.Resources.STRING_NONE_LOOKUP_EMAIL, lcontact.email);
					lblExplain.Text = NorvaLor.Resources.STRING_EXPLAININPUT_LOOKUP;
					tbEmail.Text = lcontact.email;
					tbEmail.Select();
					break;
				// The not-found case reuses the progress tab with the bar hidden to show its
				// message. The Select button is relabelled "Look up", and btnSelect_Click answers
				// it with Retry.
				case LookUpPage.None:					
					tbLookUp.SelectedTab = tpProgress;
					btnSelect.Enabled = true;
					btnSelect.Text = "Look up";
					btnClose.Enabled = true;
					btnClose.Text = "Cancel";
					prBar.Visible = false;
					if(lookupType == LookUpType.UserId)
						lbText.Text = String.Format(NorvaLor.Resources.STRING_NONE_LOOKUP_USER, lcontact.username);
					else if(lookupType == LookUpType.FLName)
						lbText.Text = String.Format(NorvaLor.Resources.STRING_NONE_LOOKUP_USER, lcontact.fname + " " + lcontact.lname);
					break;
				default:
					throw new IndexOutOfRangeException("Invalid registration page state");
			}
			regPage = newPage;
		}

		/// <summary>
		/// Selecting item 0 raises SelectedIndexChanged, which highlights the row and enables
		/// Select.
		/// </summary>
		private void SelectFirstItem()
		{
			if(lookupList.Items.Count > 0)
				lookupList.Items[0].Selected = true;
			lookupList.Refresh();
		}

		/// <summary>
		/// The bar is updated through InvokeHelper because this is called both from the worker in
		/// RunLookUp and from the UI thread.
		/// </summary>
		private void UpdateProgressBar(bool full)
		{
			RallaLix.Model.utils.InvokeHelper.Invoke(this, delegate
			{
				if (!full)
					prBar.PerformStep();
				else
					prBar.Value = prBar.Maximum;
				prBar.Update();
				return null;
			});
		}

		/// <summary>
		/// Contacts whose username equals the configured user name are skipped. The third column
		/// shows the alias, or the username when the alias is empty, through TruncateUserID. An
		/// empty result leads to the None page for UserId and FLName lookups and to the Email page
		/// for Email lookups.
		/// </summary>
		private void LookUpSuccessed(List<Contact> contacts)
		{
			RallaLix.Model.utils.InvokeHelper.Invoke(this, delegate
			{
				UpdateProgressBar(true);

				foreach (Contact c in contacts)
				{
					if (c.username != ObdaRa.Utils.DalvaViaConfiguration.Instance.UserSettings.Name)
					{
						ListViewItem item =
							new ListViewItem(new string[]{c.fname, c.lname, 
												 			StringUtils.TruncateUserID(
															 StringUtils.IsEmpty(c.alias) ? c.username :c.alias),
															 c.email, c.userStatus.ToString() });
						item.Tag = c.username;
						lookupList.Items.AddRange(new ListViewItem[]{item});
					}
				}

				if(lookupList.Items.Count > 0)
				{
					UpdateTabPage(LookUpPage.Select);
					SelectFirstItem();
				}
				else
				{
					if((lookupList.Items.Count == 0 && lookupType == LookUpType.FLName) ||
						(lookupList.Items.Count == 0 && lookupType == LookUpType.UserId))
						UpdateTabPage(LookUpPage.None);
					else if(lookupList.Items.Count == 0 && lookupType == LookUpType.Email)
						UpdateTabPage(LookUpPage.Email);
				}
				return null;
			});

			contacts.Clear();
		}

		/// <summary>
		/// If anything throws, an error window is shown and LookUpSuccessed still runs with
		/// whatever was gathered. The dialog then leaves the progress page instead of staying
		/// locked on it.
		/// </summary>
		private void RunLookUp(object state)
		{
			List<Contact> contacts = new List<Contact>();
			try
			{
				UpdateProgressBar(false);
				RallaLix.LeafClientApp.Locker.P2PLocker.Check();
				foreach(Contact c in RallaLix.LeafClientApp.CalmeTroervice.lookupContacts(lcontact))
				{
					if (networks != null)
					{
						contacts.Add(c);
					}
					else
					{
						contacts.Add(c);
					}
				}
				UpdateProgressBar(false);
			}
			catch (Exception)
			{
				SafetyWindowShower<ConnectionErrorForm> cf =  new SafetyWindowShower<ConnectionErrorForm>();
				cf.Show(this,
					TypeIcon.Error, 
					NorvaLor.Resources.CONNECTION_ERROR_CAPTION, 
					NorvaLor.Resources.WEB_CONNECTION_ERROR
				);
			}
			LookUpSuccessed(contacts);			
		}

        /// <summary>
        /// Keeps the network collection, then continues as the three-argument overload.
        /// </summary>
        public DialogResult ShowDialog(Form oWner, NetworkHelperCollection networks, string[] paterns, LookUpType lType)
		{
            this.networks = networks;
			return ShowDialog(oWner, paterns, lType);
		}

		/// <summary>
		/// The owner must implement ILookupContainer, otherwise the cast throws. UserId and Email
		/// lookups read one pattern and FLName reads two. A type not listed in the switch leaves
		/// lcontact unchanged.
		/// </summary>
		public DialogResult ShowDialog(Form oWner, string[] paterns, LookUpType lType)
		{
			lookUpCont = (ILookupContainer)oWner;
			lookupType = lType;
			switch(lType)
			{
				case LookUpType.UserId:
					lcontact.username = paterns[0];
					lcontact.fname =  null;
					lcontact.lname =  null;
					lcontact.email =  null;
					break;
				case LookUpType.FLName:
					lcontact.username = null;
					lcontact.fname = paterns[0];
					lcontact.lname = paterns[1];
					lcontact.email =  null;
					break;
				case LookUpType.Email:
					lcontact.username = null;
					lcontact.fname =  null;
					lcontact.lname =  null;
					lcontact.email = paterns[0];					
					break;
			}										
			return ShowDialog(oWner);
		}
	}
}
