/*
 * Wraps two login dialogs behind the base login manager: an options form and a WPF-backed login
 * window. Both dialogs are seeded with the same last user and stored user table. Whichever dialog
 * is confirmed with OK supplies the credentials, which are copied into the inherited userId and
 * password fields. ShowOptions clears ForceLogIn and ShowLogin sets it, so the flag records which
 * path was opened last. SaveSettings either stores or removes the current user in the database
 * connection's user list, then reloads both dialogs from that list before saving options.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Leaf.Controls.Utils;
using RallaLix.Model.utils;
using ObdaRa.Utils;
using RallaLix.UI.Utils;
using RallaLix.Model.utils.Options;
using ObdaRa.Utils.Options;

namespace RallaLix.UI.Helpers {
	public class LogInManager : LoginManagerBase {
		private OptionsForm logindlg;
        private LoginHelper logindlg2;

		/// <summary>
		/// Set to false by ShowOptions and to true by ShowLogin; nothing inside this class reads
		/// it.
		/// </summary>
		public bool ForceLogIn = false;

		public LogInManager() {
			logindlg = new OptionsForm();
			logindlg2 = new LoginHelper();
			// Both dialogs must already exist here, because the Initialize override forwards the
			// user table to each of them.
			Initialize( Options.Instance.AppOptions.LastAuthorizedUser, DBConnection.Instance.GetUsers() );
		}

		~LogInManager() {
			Dispose();
		}

		/// <param name="users">KeyPair: "Username", "Password"</param>
		public override void Initialize( string lastUser, Hashtable users ) {
			logindlg.Initialize( lastUser, users );
			logindlg2.Initialize( lastUser, users );
			// The starting credentials are read only from the options form, not from the login
			// window.
			userId = logindlg.UserId;
			password = logindlg.Password;
		}

		public override void SaveSettings() {
			// The remember choice comes from the options form's checkbox; SetCredentials keeps
			// both checkboxes in step.
			SaveSettings( logindlg.RememberId );
		}

		public void SaveSettings( bool remember ) {
			// An empty user id skips both branches, so nothing is stored or removed, but options
			// are still saved at the end. For example, with a user id set and remember true, that
			// user becomes LastAuthorizedUser and is stored.
			if ( UserId != String.Empty && remember != false ) {
				Options.Instance.AppOptions.LastAuthorizedUser = UserId;
				DBConnection.Instance.SetUser( UserId, password );
				// GetUsers is called again after SetUser, so the dialogs list the entry just
				// written.
				logindlg.Initialize( UserId, DBConnection.Instance.GetUsers() );
				logindlg2.Initialize( UserId, DBConnection.Instance.GetUsers() );
			} else if ( UserId != String.Empty && !remember ) {
				Options.Instance.AppOptions.LastAuthorizedUser = String.Empty;
				DBConnection.Instance.RemoveUser( UserId );
				// The user stays preselected in the dialogs, but its stored entry is gone from the
				// reloaded list.
				logindlg.Initialize( UserId, DBConnection.Instance.GetUsers() );
				logindlg2.Initialize( UserId, DBConnection.Instance.GetUsers() );
			}
			Options.Instance.SaveOptions();
		}

		public override DialogResult ShowOptions( Form owner, TabFocus tbFocus, LogInError error ) {
			ForceLogIn = false;
			// If the form is already visible, it is only brought forward and the caller receives
			// Cancel.
			DialogResult result = DialogResult.Cancel;
			if ( !logindlg.Visible ) {
				result = logindlg.ShowDialog( owner, tbFocus, error );
				if ( result == DialogResult.OK ) {
					// Credentials are copied only on OK; a cancelled dialog leaves the previous
					// values in place.
					userId = logindlg.UserId;
					password = logindlg.Password;
				}
			} else {
				logindlg.Activate();
			}
			return result;
		}

		public DialogResult ShowLogin( Form owner, bool iserror ) {
			ForceLogIn = true;
			DialogResult result = DialogResult.Cancel;
			if ( !logindlg2.Visible ) {
				result = logindlg2.ShowDialog( iserror );
				if ( result == DialogResult.OK ) {
					userId = logindlg2.UserId;
					password = logindlg2.Password;
				}
			} else {
                logindlg2.Activate();
			}
			return result;
		}

		public override void CloseOptions() {
			// The form is hidden rather than closed, so the same instance can be shown again; a
			// form that was already disposed is left alone.
			if ( !logindlg.IsDisposed )
				logindlg.Hide();
		}

        public void CloseLogin()
        {
                logindlg2.Close();
        }

        /// <summary>
        /// Sets the credentials without showing either dialog and sets both remember checkboxes, so
        /// a later SaveSettings() sees the same choice.
        /// </summary>
        public void SetCredentials(string userId, string password, bool remember)
        {
            this.userId = userId;
            this.password = password;
            this.logindlg.RememberId = remember;
            this.logindlg2.RememberId = remember;
        }

		protected override bool VerifyNetwork() {
			return HttpUtils.VerifyConnection( RallaLix.Properties.Settings.Default.CONFIG_SERVER, Options.Instance.ProxyOptions.WebProxy );
		}

		#region IDisposable Members

		/// <summary>
		/// This hides the base Dispose rather than overriding it, so it runs only through a
		/// LogInManager reference or the finalizer.
		/// </summary>
		public new void Dispose() {
            logindlg.Dispose();
            logindlg2.Dispose();
			base.Dispose();
		}

		#endregion
	}
}
