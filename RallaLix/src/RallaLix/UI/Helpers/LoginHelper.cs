/*
 * Adapts a WPF login dialog to a WinForms-style DialogResult API. The constructor labels the
 * dialog from resources and subscribes to its button and link events. ShowDialog blocks on the WPF
 * dialog and returns the result field, which PreClose sets from the button handler. Cancel closes
 * the dialog at once. OK closes it only when both user and password are non-empty; otherwise an
 * error mark is shown and the dialog stays open. Link clicks open the account-creation or recovery
 * helpers, and a successful creation reloads the user list with the new user selected.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;

using NorvaLor;
using RallaLix.Model.utils;
using ObdaRa.Utils;
using RallaLix.UI.Utils;
using ObdaRa.Utils.Options;
using RallaLix.Model.utils.Options;
using Leaf.WPFControls;
using Leaf.WPFControls.Utils;
using System.Windows;
using System.Security.Authentication;

namespace RallaLix.UI.Helpers {
	public class LoginHelper : IDisposable {
		/// <summary>
		/// Set only by PreClose and never reset before a new ShowDialog, so a window closed another
		/// way returns the previous value.
		/// </summary>
		private System.Windows.Forms.DialogResult result;
        Leaf.WPFControls.LogInDialog dialog;

        public LoginHelper() {
			AfterInitializeComponent();
		}

		~LoginHelper() {
			Dispose();
		}

		private void AfterInitializeComponent() {
			this.dialog = new LogInDialog();
			this.dialog.Title = Resources.DEFAULT_CAPTION;
			this.dialog.ContentTitle = Resources.LOGIN_WINDOW_TITLE2;
			this.dialog.ToolTipErrorMsg = string.Format( Resources.ERR_TB_FIELD, Resources.OPTIONS_WINDOW_USER_ID + " | " + Resources.OPTIONS_WINDOW_PASSWORD );
			this.dialog.LabelName = Resources.LOGIN_WINDOW_LABEL_NAME;
			this.dialog.LabelPassword = Resources.LOGIN_WINDOW_LABEL_PSWD;
			this.dialog.LinkCreate = Resources.LOGIN_WINDOW_LINK_CACC;
			this.dialog.LinkForgot = Resources.LOGIN_WINDOW_LINK_FACC;
			this.dialog.ButtonOK = Resources.LOGIN_WINDOW_BUTTON_OK;
			this.dialog.ButtonCancel = Resources.LOGIN_WINDOW_BUTTON_CANCEL;
			this.dialog.CheckBoxRemember = Resources.OPTIONS_WINDOW_REMEMBER_ID_AND_PSWD;
			this.dialog.BackgroundColor = new SolidColorBrush( System.Windows.Media.Colors.White );
			var img = new ImageBrush( Leaf.WPFControls.Utils.Utils.ToWpfBitmap( Resources.Login_window_bg_image ) );
			img.Stretch = Stretch.None;
			img.AlignmentX = AlignmentX.Left;
			img.AlignmentY = AlignmentY.Top;
			this.dialog.BackgroundImage = img;
			this.dialog.ButtonClick += new DalvaViaEventHandler<System.Boolean>( logInWPFControl_ButtonClick );
			this.dialog.LinkClick += new DalvaViaEventHandler<bool>( logInWPFControl_LinkClick );
		}

		#region WPF events

		private void PreClose( bool isCancel ) {
			if ( isCancel ) {
				this.result = System.Windows.Forms.DialogResult.Cancel;
			} else {
				// Each missing-field case sets its own error mark and returns without closing. For
				// example, a filled user with an empty password goes to SetErrorMark2.
				if ( string.IsNullOrEmpty( this.UserId ) && string.IsNullOrEmpty( this.Password ) ) {
					this.dialog.SetErrorMark();
					return;
				} else if ( string.IsNullOrEmpty( this.UserId ) ) {
					this.dialog.SetErrorMark1();
					return;
				} else if ( string.IsNullOrEmpty( this.Password ) ) {
					this.dialog.SetErrorMark2();
					return;
				} else {
					this.result = System.Windows.Forms.DialogResult.OK;
				}
			}

			// Reached only for Cancel or when both fields are filled.
			this.dialog.Close();
		}

		#endregion

		public bool Visible {
			get {
				return this.dialog.IsVisible;
			}
		}

		public string UserId {
			get {
                return this.dialog.User;
			}
		}

		public string Password {
			get {
                return this.dialog.Password;
			}
		}

		public bool RememberId {
			get {
                return this.dialog.IsRemember;
			}
			set {
                this.dialog.IsRemember = value;
			}
		}

		#region WPF Events

		private void logInWPFControl_ButtonClick( object sender, Boolean isCancel ) {
			PreClose( isCancel );
		}

		private void logInWPFControl_LinkClick( object sender, bool isCreate ) {
			if ( isCreate ) {
				using ( CreateAccHelper create = new CreateAccHelper() ) {
					if ( create.ShowDialog( dialog ) == System.Windows.Forms.DialogResult.OK ) {
						// Reloads the dialog's users with the newly created account as the last
						// user.
						Initialize( create.UserId, DBConnection.Instance.GetUsers() );
					}
				}
			} else {
				using ( ForgetAccHelper forget = new ForgetAccHelper() ) {
					forget.ShowDialog( dialog );
				}
			}
		}

		#endregion

		public void Initialize( string lastUser, Hashtable users ) {
            // After Dispose has set dialog to null, this call does nothing.
            if (dialog != null)
            {
                this.dialog.InitializeUsers(lastUser, users, Resources.LOGIN_WINDOW_DEFAULT_USER);
            }
		}

		public System.Windows.Forms.DialogResult ShowDialog( bool iserror ) {
			// Marks from a previous showing are cleared first; iserror then applies the same mark
			// PreClose uses when both fields are empty.
			this.dialog.ResetErrorMark();
			if ( iserror ) {
				this.dialog.SetErrorMark();
			}
            this.dialog.ShowDialog();
			return this.result;
		}

		public void Close() {
            this.dialog.Close();
		}

		public bool Activate() {
			return this.dialog.Activate();
		}
		#region IDisposable Members

		public void Dispose() {
            // Only drops the reference; the WPF window is not closed here.
            this.dialog = null;
		}

		#endregion
	}
}
