/*
 * Drives a two-page account registration dialog. The entry page collects user ID, first and last
 * name, email and password. The register page shows progress while a web service creates the
 * account. Button clicks arrive through dialog_ButtonClick. Next validates every field, switches
 * to the register page and starts StartRegistration on a worker through the delegate's
 * BeginInvoke. Ready then passes the resulting state to RegistrationComplete, which updates the
 * dialog. The fields regPage, regState and isAliveThread are shared by these paths. Together they
 * decide whether Cancel may close the window and which DialogResult ShowDialog returns.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Leaf.WPFControls;
using Leaf.WPFControls.Utils;
using RallaLix.IxsaLia;
using RallaLix.Model.utils;
using ObdaRa.Utils;
using RallaLix.Model.utils.UI;
using RallaLix.UI.Utils;
using client.ui;
using NorvaLor;
using System.Windows.Media;
using System.Web.Services.Protocols;
using System.Web;

namespace RallaLix.UI.Helpers
{
    /// <summary>
    /// A Helper class for registration
    /// </summary>
    public class CreateAccHelper : IDisposable
    {
        /// <summary>
        /// Members of class
        /// </summary>
        #region Members of class

        CreateAccDialog dialog;
        /// <summary>
        /// Only VrfyCancelButtonClick assigns this, so it stays DialogResult.None until that method
        /// has run.
        /// </summary>
        DialogResult result;
        
        /// <summary>
        /// Page currently shown; UpdateTabPage sets it only after that page's work has been
        /// started.
        /// </summary>
        RegistrationPage regPage;
        /// <summary>
        /// Outcome of the last registration attempt; going Back to the entry page does not clear
        /// it.
        /// </summary>
        RegState regState;

        /// <summary>
        /// True from the start of RegisterUser until RegistrationComplete runs; while it is set,
        /// Cancel is ignored.
        /// </summary>
        bool isAliveThread;

        /// <summary>
        /// Filled only after a successful registration, already trimmed; exposed through UserId.
        /// </summary>
        string userId = string.Empty;
        /// <summary>
        /// Holds the password as typed, not the hash sent to the service, and only after a
        /// successful registration.
        /// </summary>
        string password = string.Empty;

        #endregion Members of class

        /// <summary>
        /// Ctor.
        /// </summary>
        public CreateAccHelper()
        {
            // Builds and wires the dialog up front; nothing is shown until ShowDialog is called.
            AfterInitializeComponent();
        }

        /// <summary>
        /// Designer code
        /// </summary>
        private void AfterInitializeComponent()
        {          
            dialog = new CreateAccDialog();
            dialog.Title = string.Format("{0} {1} {2}", Configuration.AppDescription,
               Resources.COLON, Resources.REGISTRATION_WINDOW_REGISTRATION);
            dialog.ControlTitle = Resources.REGISTRATION_WINDOW_TITLE;

            dialog.ButtonNextLabel = Resources.BTNNEXT;
            dialog.ButtonBackLabel = Resources.BTNBACK;
            dialog.ButtonCancelLabel = Resources.BTNCANCEL;

            dialog.NameLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_USERID, Resources.COLON);
            dialog.FirstNameLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_FIRST_NAME, Resources.COLON);
            dialog.LastNameLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_LAST_NAME, Resources.COLON);
            dialog.EmailLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_EMAIL, Resources.COLON);
            dialog.PasswordLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_PASSWORD, Resources.COLON);
            dialog.RePasswordLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_REPSWD, Resources.COLON);

            dialog.StatusDescription = Resources.REGISTRATION_WINDOW_REGISTERING_USER_PRGRS;
            dialog.NameToolTip = Resources.REGISTRATION_WINDOW_USERNAME;
            dialog.FNameToolTip = Resources.REGISTRATION_WINDOW_USERNAME;
            dialog.LNameToolTip = Resources.REGISTRATION_WINDOW_USERNAME;
            dialog.PassowrdToolTip = Resources.REGISTRATION_WINDOW_PASSWORD_EXPLANATION;
            dialog.RePassowrdToolTip = Resources.REGISTRATION_WINDOW_PASSWORD_EXPLANATION;
            dialog.EmailToolTip = Resources.REGISTRATION_WINDOW_EMAIL_EXPLANATION;
            dialog.Terms = Resources.REGISTRATION_WINDOW_TERMS;

            // bg image
            ImageBrush bgImgBrush = new ImageBrush(
                Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Reg_window_bg_image));
            bgImgBrush.Stretch = Stretch.None;
            bgImgBrush.AlignmentX = AlignmentX.Left;
            bgImgBrush.AlignmentY = AlignmentY.Top;
            dialog.BackgroundImage = bgImgBrush;

            // attach handlers
            dialog.Loaded += new RoutedEventHandler(dialog_Loaded);
            dialog.ButtonClick += new DalvaViaEventHandler<NavigateType>(dialog_ButtonClick);
            dialog.LinkClick += new DalvaViaEventHandler<object>(dialog_LinkClick);
        }

        /// <summary>
        /// Method for checking Cancel button on current tab page when have reg. thread alive.
        /// </summary>
        private bool VrfyCancelButtonClick()
        {
            // if alive thread
            if (isAliveThread == true)
            {
                // A registration is still running, so the caller keeps the window open and result
                // is left as it was.
                return true;
            }

            // set return state
            if (regPage == RegistrationPage.Entry || regState != RegState.Complete)
            {
                // The entry page, or the register page after ServerError or ConnectError, ends the
                // dialog with Cancel.
                result = DialogResult.Cancel;
            }
            else
            {
                // Reached only on the register page after a Complete result, which is how Finish
                // ends the dialog with OK.
                result = DialogResult.OK;
            }
            return false;
        }

        /// <summary>
        /// Method updates current tabpage
        /// </summary>
        /// <param name="newPage">User/passw - enterables/ registration progress page</param>
        private void UpdateTabPage(RegistrationPage newPage)
        {
            switch (newPage)
            {
                case RegistrationPage.Entry:
                    dialog.StatusIcon = null;
                    dialog.Title = string.Format("{0} {1} {2}", Configuration.AppDescription,
                        Resources.COLON, Resources.REGISTRATION_WINDOW_REGISTRATION);
                    dialog.SetRegisterTabActive(false);
                    dialog.ButtonNextLabel = Resources.BTNNEXT;

                    // Initialize runs on every return to the entry page, including Back after a
                    // server error.
                    dialog.Initialize();
                    dialog.IsProgress = false;
                    break;
                case RegistrationPage.Register:
                    dialog.StatusDescription = Resources.REGISTRATION_WINDOW_REGISTERING_USER_PRGRS;
                    dialog.Title = string.Format("{0} {1} {2}", Configuration.AppDescription,
                        Resources.COLON, Resources.REGISTRATION_WINDOW_REGISTERING);

                    dialog.SetRegisterTabActive(true);
                    dialog.ButtonNextLabel = Resources.BTNFINISH;
                    // Only starts the background call and returns at once; RegistrationComplete
                    // later clears the progress flag and re-enables buttons.
                    RegisterUser();
                    // All three buttons are disabled while the request runs.
                    dialog.EnableButtons(false, false, false);
                    dialog.IsProgress = true;
                    break;
                default:
                    throw (new IndexOutOfRangeException("Invalid registration page state"));
            }
            // Assigned after the switch, so an invalid page throws and leaves regPage unchanged.
            this.regPage = newPage;
        }

        /// <summary>
        /// Method for registration user. Starts it in new thread
        /// </summary>
        private void RegisterUser()
        {
            // Set before the worker starts so that a Cancel click during the request is refused.
            this.isAliveThread = true;

            // Any exception while reading the fields or starting the worker is swallowed here.
            try
            {
                User user = new User();
                user.username = dialog.UserId.Trim();
                // The service receives the value returned by Crypt.GetHash_SHA1 for the password,
                // never the typed text itself.
                user.password = Crypt.GetHash_SHA1(dialog.Password);
                user.type = 0;

                Contact contact = new Contact();
                contact.username = dialog.UserId.Trim();
                contact.fname = dialog.FirstName.Trim();
                contact.lname = dialog.LastName.Trim();
                contact.email = dialog.Email.Trim();
                contact.type = 0;

                // create objects
                MemberContainer member = new MemberContainer(user, contact);

                // strt help separate thread
                TaskDelegate worker = new TaskDelegate(StartRegistration);
                // The delegate runs StartRegistration on a thread-pool thread with member as its
                // state. Ready receives the same delegate as AsyncState so it can call EndInvoke.
                worker.BeginInvoke(member, new AsyncCallback(Ready), worker);
            }
            catch (ThreadAbortException) { }
            catch
            {
            }
        }

        private object StartRegistration(object state)
        {
            // The state is always the MemberContainer built in RegisterUser.
            MemberContainer member = (MemberContainer)state;

            // prepare service
            CalmeTroRegWebServiceService regManager = new CalmeTroRegWebServiceService();
            RegState tempState = RegState.None;
            try
            {
                // The proxy from the application options applies to both service calls below.
                regManager.Proxy = Utils.Options.Instance.ProxyOptions.WebProxy;
                // When ConfigReg returns zero or more, the URL comes from the peer network;
                // otherwise the service keeps its default Url.
                if (LeafClientApp.P2PManager.P2PNetwork.ConfigReg(Utils.Options.Instance.ProxyOptions.WebProxy) >= 0)
                    regManager.Url = LeafClientApp.P2PManager.P2PNetwork.getPeerNetworkRegURL();

                // If registerUser throws for any reason, registerUserByUsername is tried with the
                // same data. Only a failure of that second call reaches the outer handlers.
                try
                {
                    regManager.registerUser(member.UserInfo, member.ContactInfo);
                }
                catch (Exception)
                {
                    regManager.registerUserByUsername(member.UserInfo.username,member.UserInfo.password, member.UserInfo, member.ContactInfo);
                }
                // Reached only when one of the two calls returned without throwing.
                tempState = RegState.Complete;
            }
            catch (SoapException e)
            {
                // A SoapException from the service maps to ServerError; any other exception maps
                // to ConnectError below.
                tempState = RegState.ServerError;
                Configuration.ToConsole("When registering was error  - {0}.", e.Message);
            }
            catch (Exception e)
            {
                tempState = RegState.ConnectError;
                Configuration.ToConsole("When registering was error  - {0}.", e.Message);
            }
            // Returned as object; Ready casts it back to RegState.
            return tempState;
        }

        /// <summary>
        /// Method runs when registration result completed
        /// </summary>
        private void Ready(IAsyncResult ar)
        {
            // Any exception from EndInvoke or from updating the dialog is swallowed here.
            try
            {
                // AsyncState is the delegate that was passed to BeginInvoke, and EndInvoke must be
                // called on that same instance.
                TaskDelegate worker = (TaskDelegate)ar.AsyncState;
                RegState tempState = (RegState)worker.EndInvoke(ar);

                RegistrationComplete(tempState);
            }
            catch (ThreadAbortException) { }
            catch
            {
            }
        }

        /// <summary>
        /// Method runs when registration complete
        /// </summary>
        /// <param name="result">It is result</param>
        private void RegistrationComplete(RegState result)
        {
            // Called from Ready once the worker has finished, not from a button handler.
            this.regState = result;

            // thread is dead
            this.isAliveThread = false;
            // Progress is cleared for every outcome; RegState values other than the three handled
            // below change nothing else.
            dialog.IsProgress = false;

            // result check
            if (regState == RegState.Complete)
            {
                dialog.StatusDescription = Resources.REGISTRATION_COMPLETE_TEXT;

                // save vars
                userId = dialog.UserId;
                // The user ID is trimmed as it was for the service. The password is kept
                // untrimmed, matching the text that was hashed.
                userId = userId.Trim();
                password = dialog.Password;

                // set values for app
                DBConnection.Instance.SetUser(userId, password);

                // Only the second of the three flags is enabled; with regState Complete, a Next
                // click then closes through OnClickCancel with OK.
                dialog.EnableButtons(false, true, false);
            }
            else if (regState == RegState.ServerError)
            {
                dialog.StatusIcon = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Message_Window_Error_Flat);

                // Server errors clear the entered fields; connection errors below keep them.
                dialog.ResetInputFields();
                dialog.StatusDescription = @Resources.REGISTRATION_ERROR_MESSAGE;
                dialog.StatusMessage = @Resources.REGISTRATION_ERROR_TEXT;
                dialog.EnableButtons(true, false, true);
            }
            else if (regState == RegState.ConnectError)
            {
                dialog.StatusIcon = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Message_Window_Error_Flat);
                dialog.StatusDescription = @Resources.CONNECTION_ERROR_CAPTION;
                dialog.StatusMessage = @Resources.REGISTRATION_CONNECTERROR_TEXT;

                dialog.EnableButtons(false, false, true);
            }
        }

        /// <summary>
        /// Method for validation input
        /// </summary>
        /// <returns>True if validate is good</returns>
        private bool ValidateInput()
        {
            // Each later check runs only if all earlier ones passed, so only the first invalid
            // field gets an error mark. For example, an empty first name together with a malformed
            // email marks only the first name.
            bool success = true;
            
            // validation of input user name
            success = ValidateTextBox(CreateAccErrorType.UserName, 
                dialog.UserId, Resources.ERR_TB_USERNAME);

            // validattion of input first name
            success = success && ValidateTextBox(CreateAccErrorType.FirstName,
                dialog.FirstName, Resources.ERR_TB_FIRSTNAME);

            // validation of input last name
            success = success && ValidateTextBox(CreateAccErrorType.LastName,
                dialog.LastName, Resources.ERR_TB_LASTNAME);

            // validation of input email
            success = success && ValidateTextBox(CreateAccErrorType.Email,
                dialog.Email, Resources.ERR_TB_EMAIL);

            // validation of input password
            success = success && ValidateTextBox(CreateAccErrorType.Password,
                dialog.Password, Resources.ERR_TB_PASSWORD);

            // validation of input re-typed password
            success = success && ValidateTextBox(CreateAccErrorType.RePassword,
                dialog.RePassword, Resources.ERR_TB_REENTERPASSWORD);

            return success;
        }

        /// <summary>
        /// Validate one text box
        /// </summary>
        /// <param name="errorType">Type of error text box</param>
        /// <param name="tb">Text box text</param>
        /// <param name="errMsg">Error message to review</param>
        /// <returns>True if validation is success</returns>
        private bool ValidateTextBox(CreateAccErrorType errorType, string tb, string errMsg)
        {
            // The empty check is skipped when errMsg is empty, and the value goes straight on to
            // the format checks.
            if ((StringUtils.IsEmpty(tb) == true) && (errMsg.Equals(string.Empty) == false))
            {
                dialog.SetErrorMark(errorType, errMsg);
                return false;
            }
            // User ID, first name and last name all share the VerifyUserName rule.
            if ((errorType == CreateAccErrorType.UserName || 
                 errorType == CreateAccErrorType.FirstName ||
                 errorType == CreateAccErrorType.LastName) && 
                 (StringUtils.VerifyUserName(tb) == false))
            {
                dialog.SetErrorMark(errorType, Resources.REGISTRATION_WINDOW_ERR_USER_FORMAT);
                return false;
            }
            if ((errorType == CreateAccErrorType.Password || 
                 errorType == CreateAccErrorType.RePassword) && 
                 (StringUtils.VerifyPassword(tb) == false))
            {
                dialog.SetErrorMark(errorType, Resources.REGISTRATION_WINDOW_ERR_PASSWORD_FORMAT);
                return false;
            }
            if (errorType == CreateAccErrorType.Email && 
                StringUtils.VerifyEmail(tb) == false)
            {
                dialog.SetErrorMark(errorType, Resources.REGISTRATION_WINDOW_ERR_EMAIL_FORMAT);
                return false;
            }
            // Reached only after the retyped value passed the password format check, so a badly
            // formatted retype reports the format message rather than the mismatch.
            if (errorType == CreateAccErrorType.RePassword &&
                (dialog.RePassword != dialog.Password))
            {
                dialog.SetErrorMark(errorType, Resources.ERR_PASSWORDS);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method runs when user clicked button 'Ok'
        /// </summary>
        protected void OnClickOk()
        {
            // On the entry page, Next validates the input and starts registration. On the register
            // page it closes the dialog only after a Complete result; otherwise the click does
            // nothing.
            switch (regPage)
            {
                case RegistrationPage.Entry:
                    if (ValidateInput())
                    {
                        UpdateTabPage(RegistrationPage.Register);
                    }
                    break;
                default:
                    if (regState == RegState.Complete)
                    {
                        OnClickCancel();
                    }
                    break;
            }
        }

        /// <summary>
        /// Method checks alive reg. thread
        /// </summary>
        protected void OnClickCancel()
        {
            // While a registration runs, the click is ignored and the window stays open.
            if (VrfyCancelButtonClick() == true)
            {
                return;
            }

            // By this point VrfyCancelButtonClick has stored the result that ShowDialog will
            // return.
            dialog.Close();
        }

        /// <summary>
        /// Method runs when user clicked button 'Back'
        /// </summary>
        protected void OnClickBack()
        {
            // Back always resets to the entry page and leaves regState untouched.
            UpdateTabPage(RegistrationPage.Entry);
        }

        #region Properties

        /// <summary>
        /// User ID for register
        /// </summary>
        public string UserId
        {
            // Empty until a registration completes.
            get { return userId; }
        }

        /// <summary>
        /// Password for register
        /// </summary>
        public string Password
        {
            get { return password; }
        }

        /// <summary>
        /// Registration state
        /// </summary>
        public RegState RegistrationState
        {
            get { return regState; }
        }

        #endregion

        #region Event handling

        void dialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading sets up the entry page, which also calls dialog.Initialize.
            UpdateTabPage(RegistrationPage.Entry);
        }

        void dialog_ButtonClick(object sender, NavigateType type)
        {
            switch (type)
            {
                case NavigateType.Back:
                    OnClickBack();
                    break;
                case NavigateType.Next:
                    OnClickOk();
                    break;
                case NavigateType.Cancel:
                    OnClickCancel();
                    break;
                default:
                    break;
            }
        }

        void dialog_LinkClick(object sender, object arg)
        {
            string s = string.Empty;
            // Opens the terms link from application settings; the text returned through the out
            // parameter is not used.
            RallaLix.Model.utils.Configuration.StartIExplorer(RallaLix.Properties.Settings.Default.LINK_REGISTRATION_TERMS, out s);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The method frees all resources
        /// </summary>
        public void Dispose()
        {
            // Only drops the reference; the dialog is not closed and its handlers stay attached.
            this.dialog = null;
        }
        #endregion

        /// <summary>
        /// The method runs modal window
        /// </summary>
        /// <param name="owner">Owner of modal state</param>
        /// <returns>Status of modal state</returns>
        public DialogResult ShowDialog(Window owner)
        {
            dialog.Owner = owner;
            // Blocks until the dialog closes. It then returns whatever VrfyCancelButtonClick last
            // stored, or DialogResult.None if that method never ran.
            dialog.ShowDialog();

            return result;
        }

        public void Close()
        {
            dialog.Close();
        }

        public bool Activate()
        {
            return dialog.Activate();
        }
    }

    /// <summary>
    /// A member container
    /// </summary>
    class MemberContainer
    {
        /// <summary>
        /// Pairs the User and Contact so that both travel as the single state argument handed to
        /// StartRegistration.
        /// </summary>
        private User user;
        private Contact contact;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="user">A user</param>
        /// <param name="contact">Contact information</param>
        public MemberContainer(User user, Contact contact)
        {
            this.user = user;
            this.contact = contact;
        }

        /// <summary>
        /// A user object
        /// </summary>
        public User UserInfo
        {
            get { return this.user; }
        }

        /// <summary>
        /// A contact object
        /// </summary>
        public Contact ContactInfo
        {
            get { return this.contact; }
        }
    }
}
