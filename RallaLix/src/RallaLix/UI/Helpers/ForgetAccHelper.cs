/*
 * Drives a two-page dialog for recovering either a forgotten password, by user ID, or a forgotten
 * user name, by email. Next on the entry page validates the one field picked by the radio choice
 * and switches to the progress page. It then POSTs a formatted request to a configured URL using
 * HttpWebRequest's asynchronous calls. RegisterUser starts the request, Start writes the body,
 * Ready reads and parses the XML reply, and Complete updates the dialog. An AsyncContext carries
 * the request, body and outcome through these steps. isAliveThread blocks Cancel while a request
 * is pending, and regPage decides the DialogResult that ShowDialog returns.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using Leaf.WPFControls;
using Leaf.WPFControls.Utils;
using RallaLix.IxsaLia;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;
using RallaLix.UI.Utils;
using NorvaLor;
using System.Windows.Media;
using System.Net;
using System.Text;
using System.Xml;
using System.IO;
using System.Web;
using System.Diagnostics;

namespace RallaLix.UI.Helpers
{
    /// <summary>
    /// A Helper class for registration
    /// </summary>
    public class ForgetAccHelper : IDisposable
    {
        /// <summary>
        /// Members of class
        /// </summary>
        #region Members of class

        ForgetAccDialog dialog;
        /// <summary>
        /// Set only in VrfyCancelButtonClick; it stays DialogResult.None until then.
        /// </summary>
        DialogResult result;

        ForgettingPage regPage;
        /// <summary>
        /// Outcome of the last request; only Complete writes it.
        /// </summary>
        ForgetState regState;

        /// <summary>
        /// True from the start of RegisterUser until Complete runs; Cancel is ignored while it is
        /// set.
        /// </summary>
        bool isAliveThread;

        #endregion Members of class

        /// <summary>
        /// Ctor.
        /// </summary>
        public ForgetAccHelper()
        {
            AfterInitializeComponent();
        }

        /// <summary>
        /// Designer code
        /// </summary>
        private void AfterInitializeComponent()
        {
            dialog = new ForgetAccDialog();
            dialog.Title = Configuration.AppDescription;
            dialog.ControlTitle = Resources.FORGETTING_WINDOW_TITLE;

            dialog.ButtonNextLabel = Resources.BTNNEXT;
            dialog.ButtonBackLabel = Resources.BTNBACK;
            dialog.ButtonCancelLabel = Resources.BTNCANCEL;

            dialog.NameLabel = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_USERID, Resources.COLON);
            dialog.Name2Label = string.Format("{0}{1}", Resources.REGISTRATION_WINDOW_EMAIL, Resources.COLON);
            dialog.PswdDescription = Resources.FORGETTING_WINDOW_EXPLANATION1;
            dialog.UserNameDescription = Resources.FORGETTING_WINDOW_EXPLANATION2;
            dialog.PswdRadio = Resources.FORGETTING_WINDOW_RADIO_PSWD;
            dialog.UserRadio = Resources.FORGETTING_WINDOW_RADIO_USERNAME;
            dialog.StatusDescription = Resources.REGISTRATION_WINDOW_REGISTERING_USER_PRGRS;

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
            dialog.LinkClick += new DalvaViaEventHandler<string>(dialog_LinkClick);
        }

        /// <summary>
        /// Method for checking Cancel button on current tab page when have reg. thread alive.
        /// </summary>
        private bool VrfyCancelButtonClick()
        {
            // if alive thread
            if (isAliveThread == true)
            {
                // A request is pending, so the window stays open and result is unchanged.
                return true;
            }

            // set return state
            if (regPage == ForgettingPage.Entry)
            {
                // Any close from the progress page gives OK whatever the outcome; for example,
                // Cancel after a ConnectError returns OK.
                result = DialogResult.Cancel;
            }
            else
            {
                result = DialogResult.OK;
            }
            return false;
        }

        /// <summary>
        /// Method updates current tabpage
        /// </summary>
        /// <param name="newPage">User/passw - enterables/ registration progress page</param>
        private void UpdateTabPage(ForgettingPage newPage)
        {
            switch (newPage)
            {
                case ForgettingPage.Entry:
                    dialog.StatusIcon = null;
                    dialog.SetRegisterTabActive(false);
                    dialog.ButtonNextLabel = Resources.BTNNEXT;

                    // Called on every return to the entry page, including Back after a server
                    // error.
                    dialog.Initialize();
                    dialog.IsProgress = false;
                    break;
                case ForgettingPage.Register:
                    dialog.StatusDescription = Resources.FORGETTING_WINDOW_STATUS_SENDING_PRGRS;

                    dialog.SetRegisterTabActive(true);
                    dialog.ButtonNextLabel = Resources.BTNFINISH;
                    // Only starts the request and returns; Complete later clears progress and
                    // re-enables buttons.
                    RegisterUser();
                    dialog.EnableButtons(false, false, false);
                    dialog.IsProgress = true;
                    break;
                default:
                    throw (new IndexOutOfRangeException("Invalid registration page state"));
            }
            // Assigned after the switch, so an invalid value throws before regPage changes.
            this.regPage = newPage;
        }

        /// <summary>
        /// Method for registration user. Starts it in new thread
        /// </summary>
        private void RegisterUser()
        {
            // Set first so that Cancel is refused while the callbacks are still pending.
            this.isAliveThread = true;

            // Any exception while building the request or starting it is swallowed here.
            try
            {
                // The target URL, content type and both payload templates all come from
                // application settings.
                HttpWebRequest request = WebRequest.Create(RallaLix.Properties.Settings.Default.LINK_FORGOT_PASSWORD) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = RallaLix.Properties.Settings.Default.FORGOT_ACC_POST_CONTENT_TYPE;

                // The user-ID template is formatted first, then replaced by the email template
                // when user-name recovery is chosen.
                string payload = string.Format(RallaLix.Properties.Settings.Default.FORGOT_PSWD_PAYLOAD, dialog.UserId);
                if (dialog.IsPasswordRecovery == false)
                {
                    payload = string.Format(RallaLix.Properties.Settings.Default.FORGOT_USERNAME_PAYLOAD, dialog.Email);
                }
                // The formatted text is URL-encoded as UTF-8 and sent as the value of the single
                // form field request.
                payload = "request=" + HttpUtility.UrlEncode(payload, Encoding.UTF8);
                // After URL encoding the body is ASCII, so its character count equals the number
                // of bytes Start writes.
                request.ContentLength = payload.Length;
                request.Proxy = Utils.Options.Instance.ProxyOptions.WebProxy;
                // The same context object carries the request, body and state through both
                // callbacks.
                AsyncContext ctx = new AsyncContext(request, payload);
                // Start runs once the request stream is available.
                request.BeginGetRequestStream(new AsyncCallback(Start), ctx);
            }
            catch (ThreadAbortException) { }
            catch
            {
            }
        }

        private void Start(IAsyncResult ar)
        {
            AsyncContext ctx = (AsyncContext)ar.AsyncState;
            try
            {
                // Disposing the writer closes the request stream, which has to happen before
                // BeginGetResponse.
                using (StreamWriter writer = new StreamWriter(ctx.request.EndGetRequestStream(ar)))
                {
                    writer.Write(ctx.payload);
                    writer.Flush();
                }

                // Ready continues the chain, so Complete is not called here on success.
                ctx.request.BeginGetResponse(new AsyncCallback(Ready), ctx);
            }
            catch (SoapException e)
            {
                ctx.state = ForgetState.ServerError;
                Configuration.ToConsole("When registering was error  - {0}.", e.Message);
                Complete(ctx.state);
            }
            catch (Exception e)
            {
                ctx.state = ForgetState.ConnectError;
                Configuration.ToConsole("When registering was error  - {0}.", e.Message);
                Complete(ctx.state);
            }
        }

        private void Ready(IAsyncResult ar)
        {
            AsyncContext ctx = (AsyncContext)ar.AsyncState;
            try
            {
                // Assumed successful unless the reply says otherwise or an exception occurs.
                ctx.state = ForgetState.Complete;
                using (HttpWebResponse response = ctx.request.EndGetResponse(ar) as HttpWebResponse)
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string respText = reader.ReadToEnd();
                            XmlDocument respDoc = new XmlDocument();
                            // With no resolver, LoadXml does not fetch external entities or DTDs.
                            respDoc.XmlResolver = null;
                            respDoc.LoadXml(respText);
                            // Matches the element by its prefixed name exactly as it appears in
                            // the reply.
                            XmlNodeList responseNodes = respDoc.GetElementsByTagName("xs:response"); // ns qualified
                            // ServerError only when the first xs:response has attributes and its
                            // status is not "success". If there is no such element, or it has no
                            // attributes, the state stays Complete. If it has attributes but no
                            // status, the null lookup throws and the catch below gives
                            // ServerError.
                            if (responseNodes.Count > 0
                                && responseNodes[0].Attributes.Count > 0
                                && responseNodes[0].Attributes["status"].Value != "success")
                            {
                                ctx.state = ForgetState.ServerError;
                            } // else complete
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                ctx.state = ForgetState.ConnectError;
            }
            catch
            {
                ctx.state = ForgetState.ServerError;
            }
            finally
            {
                // The finally block guarantees that Complete runs once for every request that
                // reached Ready.
                Complete(ctx.state);
            }
        }

        private void Complete(ForgetState result)
        {
            this.regState = result;

            // thread is dead
            this.isAliveThread = false;
            // Progress is cleared for every outcome; other ForgetState values leave the rest of
            // the dialog unchanged.
            dialog.IsProgress = false;

            // result check
            if (regState == ForgetState.Complete)
            {
                dialog.StatusDescription = Resources.FORGETTING_WINDOW_STATUS_COMPLETE;
                dialog.StatusMessage = Resources.FORGETTING_WINDOW_SUCCESS_EXPL;
                dialog.SupportEmailMessage = Resources.FORGETTING_WINDOW_SUPPORT_EMAIL;

                dialog.EnableButtons(false, true, false);
            }
            else if (regState == ForgetState.ServerError)
            {
                dialog.StatusIcon = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Message_Window_Error_Flat);

                // Server errors clear the input fields; connection errors below keep them.
                dialog.ResetInputFields();
                dialog.StatusDescription = Resources.FORGETTING_WINDOW_STATUS_ERROR;
                dialog.StatusMessage = @Resources.REGISTRATION_ERROR_TEXT;
                dialog.EnableButtons(true, false, true);
            }
            else if (regState == ForgetState.ConnectError)
            {
                dialog.StatusIcon = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Message_Window_Error_Flat);
                dialog.StatusDescription = @Resources.CONNECTION_ERROR_CAPTION;
                dialog.StatusMessage = Resources.FORGETTING_WINDOW_STATUS_CONNECTION_ERROR;

                dialog.EnableButtons(false, false, true);
            }
        }

        /// <summary>
        /// Method for validation input
        /// </summary>
        /// <returns>True if validate is good</returns>
        private bool ValidateInput()
        {
            bool success = true;

            // Only the field the radio selects is checked: the user ID for password recovery, the
            // email otherwise. The same empty-field message is passed in both cases.
            success = ValidateTextBox(dialog.IsPasswordRecovery ? ForgetAccErrorType.UserName
                : ForgetAccErrorType.Email, dialog.IsPasswordRecovery ? dialog.UserId : dialog.Email, Resources.ERR_TB_USERNAME);

            return success;
        }

        /// <summary>
        /// Validate one text box
        /// </summary>
        /// <param name="errorType">Type of error text box</param>
        /// <param name="tb">Text box text</param>
        /// <param name="errMsg">Error message to review</param>
        /// <returns>True if validation is success</returns>
        private bool ValidateTextBox(ForgetAccErrorType errorType, string tb, string errMsg)
        {
            // The empty check is skipped when errMsg is empty.
            if ((StringUtils.IsEmpty(tb) == true) && (errMsg.Equals(string.Empty) == false))
            {
                dialog.SetErrorMark(errorType, errMsg);
                return false;
            }
            if ((errorType == ForgetAccErrorType.UserName) &&
                 (StringUtils.VerifyUserName(tb) == false))
            {
                dialog.SetErrorMark(errorType, Resources.REGISTRATION_WINDOW_ERR_USER_FORMAT);
                return false;
            }
            if (errorType == ForgetAccErrorType.Email &&
                StringUtils.VerifyEmail(tb) == false)
            {
                dialog.SetErrorMark(errorType, Resources.REGISTRATION_WINDOW_ERR_EMAIL_FORMAT);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Method runs when user clicked button 'Ok'
        /// </summary>
        protected void OnClickOk()
        {
            // On the entry page, Next validates and sends the request. Afterwards it closes the
            // dialog only when the request completed.
            switch (regPage)
            {
                case ForgettingPage.Entry:
                    if (ValidateInput())
                    {
                        UpdateTabPage(ForgettingPage.Register);
                    }
                    break;
                default:
                    if (regState == ForgetState.Complete)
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
            // Ignored while a request is pending.
            if (VrfyCancelButtonClick() == true)
            {
                return;
            }

            dialog.Close();
        }

        /// <summary>
        /// Method runs when user clicked button 'Back'
        /// </summary>
        protected void OnClickBack()
        {
            UpdateTabPage(ForgettingPage.Entry);
        }

        #region Event handling

        void dialog_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTabPage(ForgettingPage.Entry);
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

        void dialog_LinkClick(object sender, string email)
        {
            string s = string.Empty;
            // Opens the default mail handler with a mailto URI built from the clicked address and
            // a subject taken from resources. The out text is not used.
            Configuration.StartProcess(new System.Diagnostics.ProcessStartInfo() { FileName = string.Format("mailto:{0}?subject={1}", email, Resources.FORGETTING_WINDOW_SUPPORT_EMAIL_TITLE) }, out s);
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

        #region Properties

        /// <summary>
        /// Registration state
        /// </summary>
        public ForgetState ForgettingState
        {
            get { return regState; }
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
            // Blocks until the dialog closes, then returns what VrfyCancelButtonClick last stored.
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

        /// <summary>
        /// Per-request state passed as AsyncState to Start and Ready; its state field starts at
        /// None.
        /// </summary>
        protected class AsyncContext
        {
            public WebRequest request;
            public string payload;
            public ForgetState state = ForgetState.None;

            public AsyncContext(WebRequest request, string payload)
            {
                this.request = request;
                this.payload = payload;
            }
        }
    }
}
