using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Leaf.WPFControls.Utils;

namespace Leaf.WPFControls
{
    /// <summary>
    /// The registration window, built like ForgetAccDialog: an entry tab with the six fields and the
    /// terms link, and a status tab for the registration's progress and result.
    /// </summary>
    public partial class CreateAccDialog : Window
    {
        #region Events

        /// <summary>The argument is the terms link's text.</summary>
        public event DalvaViaEventHandler<object> LinkClick;
        public event DalvaViaEventHandler<NavigateType> ButtonClick;
        #endregion

        /// <summary>Replaced by the window's foreground, which ResetErrorMark restores.</summary>
        private Brush defaultForecolor = new SolidColorBrush();
        /// <summary>Labels and inputs, indexed by CreateAccErrorType.</summary>
        private TextBlock[] labels;
        private Control[] inputs;

        #region Constructors

        public CreateAccDialog()
        {
            InitializeComponent();
            defaultForecolor = rootElement.Foreground;
            labels = new TextBlock[] { nameLabel, fNameLabel, lNameLabel, emailLabel, pswdLabel, rePswdLabel };
            inputs = new Control[] { nameTxt, fNameTxt, lNameTxt, emailTxt, pswdTxt, rePswdTxt };
        }

        #endregion

        #region UI Event Handlers

        /// <summary>
        /// As in ForgetAccDialog, the input handlers are attached on Loaded, so marks set before the
        /// window loads stay until the user types.
        /// </summary>
        private void Init(object sender, EventArgs e)
        {
            nameTxt.TextChanged += inputChanged;
            fNameTxt.TextChanged += inputChanged;
            lNameTxt.TextChanged += inputChanged;
            emailTxt.TextChanged += inputChanged;
            pswdTxt.PasswordChanged += inputChanged;
            rePswdTxt.PasswordChanged += inputChanged;
            termsLink.Click += termsLink_Click;

            Keyboard.Focus(nameTxt);
        }

        private void UnInit(object sender, EventArgs e)
        {
            nameTxt.TextChanged -= inputChanged;
            fNameTxt.TextChanged -= inputChanged;
            lNameTxt.TextChanged -= inputChanged;
            emailTxt.TextChanged -= inputChanged;
            pswdTxt.PasswordChanged -= inputChanged;
            rePswdTxt.PasswordChanged -= inputChanged;
            termsLink.Click -= termsLink_Click;
        }

        #endregion

        #region Internal Implementation

        /// <summary>True shows the status tab (tpRegister) and false returns to the entry tab.</summary>
        public void SetRegisterTabActive(bool isactive)
        {
            tcRegister.Dispatcher.Invoke(new Action(
                () =>
                {
                    if (isactive)
                        tpRegister.IsSelected = true;
                    else
                        tpEntry.IsSelected = true;
                }));
        }

        public void EnableButtons(bool back, bool next, bool cancel)
        {
            rootElement.Dispatcher.Invoke(new Action(
                () =>
                {
                    btnBack.IsEnabled = back;
                    btnOK.IsEnabled = next;
                    btnCancel.IsEnabled = cancel;
                }));
        }

        /// <summary>Clears all six fields, which also resets the marks once the window has loaded.</summary>
        public void ResetInputFields()
        {
            rootElement.Dispatcher.Invoke(new Action(
                () =>
                {
                    foreach (Control input in inputs)
                        ClearInput(input);
                    Keyboard.Focus(nameTxt);
                }));
        }

        /// <summary>
        /// As in ForgetAccDialog, the field is cleared before its label turns red, since clearing
        /// resets the marks. The error is the label's tooltip.
        /// </summary>
        public void SetErrorMark(CreateAccErrorType errorType, string error)
        {
            rootElement.Dispatcher.Invoke(new Action(
                () =>
                {
                    TextBlock label = labels[(int)errorType];
                    Control input = inputs[(int)errorType];

                    ClearInput(input);
                    label.Foreground = new SolidColorBrush(Colors.Red);
                    label.ToolTip = error;
                    Keyboard.Focus(input);
                }));
        }

        public void ResetErrorMark()
        {
            rootElement.Dispatcher.Invoke(new Action(
                () =>
                {
                    foreach (TextBlock label in labels)
                    {
                        label.Foreground = defaultForecolor;
                        label.ToolTip = null;
                    }
                }));
        }

        #endregion

        #region External implementation

        /// <summary>Back starts disabled, while Next and Cancel are enabled.</summary>
        public void Initialize()
        {
            EnableButtons(false, true, true);
        }

        /// <summary>Window Title</summary>
        public new string Title
        {
            get { return base.Title; }
            set { Dispatcher.Invoke(new Action(() => { base.Title = value; })); }
        }

        /// <summary>In window Title.</summary>
        public string ControlTitle
        {
            get { return titleText.Text; }
            set { titleText.Dispatcher.Invoke(new Action(() => { titleText.Text = value; })); }
        }

        public string StatusDescription
        {
            get { return notificationLabelStr1.Text; }
            set { notificationLabelStr1.Dispatcher.Invoke(new Action(() => { notificationLabelStr1.Text = value; })); }
        }

        public string StatusMessage
        {
            get { return notificationLabelStr2.Text; }
            set { notificationLabelStr2.Dispatcher.Invoke(new Action(() => { notificationLabelStr2.Text = value; })); }
        }

        /// <summary>Null hides the image but keeps its space.</summary>
        public BitmapSource StatusIcon
        {
            get { return (BitmapSource)errorImage.Source; }
            set
            {
                errorImage.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            errorImage.Visibility = (value == null) ? Visibility.Hidden : Visibility.Visible;
                            errorImage.Source = value;
                        }));
            }
        }

        public string NameLabel
        {
            get { return nameLabel.Text; }
            set { nameLabel.Dispatcher.Invoke(new Action(() => { nameLabel.Text = value; })); }
        }

        public string FirstNameLabel
        {
            get { return fNameLabel.Text; }
            set { fNameLabel.Dispatcher.Invoke(new Action(() => { fNameLabel.Text = value; })); }
        }

        public string LastNameLabel
        {
            get { return lNameLabel.Text; }
            set { lNameLabel.Dispatcher.Invoke(new Action(() => { lNameLabel.Text = value; })); }
        }

        public string EmailLabel
        {
            get { return emailLabel.Text; }
            set { emailLabel.Dispatcher.Invoke(new Action(() => { emailLabel.Text = value; })); }
        }

        public string PasswordLabel
        {
            get { return pswdLabel.Text; }
            set { pswdLabel.Dispatcher.Invoke(new Action(() => { pswdLabel.Text = value; })); }
        }

        public string RePasswordLabel
        {
            get { return rePswdLabel.Text; }
            set { rePswdLabel.Dispatcher.Invoke(new Action(() => { rePswdLabel.Text = value; })); }
        }

        public string NameToolTip
        {
            get { return (string)nameTxt.ToolTip; }
            set { nameTxt.Dispatcher.Invoke(new Action(() => { nameTxt.ToolTip = value; })); }
        }

        public string FNameToolTip
        {
            get { return (string)fNameTxt.ToolTip; }
            set { fNameTxt.Dispatcher.Invoke(new Action(() => { fNameTxt.ToolTip = value; })); }
        }

        public string LNameToolTip
        {
            get { return (string)lNameTxt.ToolTip; }
            set { lNameTxt.Dispatcher.Invoke(new Action(() => { lNameTxt.ToolTip = value; })); }
        }

        public string EmailToolTip
        {
            get { return (string)emailTxt.ToolTip; }
            set { emailTxt.Dispatcher.Invoke(new Action(() => { emailTxt.ToolTip = value; })); }
        }

        public string PassowrdToolTip
        {
            get { return (string)pswdTxt.ToolTip; }
            set { pswdTxt.Dispatcher.Invoke(new Action(() => { pswdTxt.ToolTip = value; })); }
        }

        public string RePassowrdToolTip
        {
            get { return (string)rePswdTxt.ToolTip; }
            set { rePswdTxt.Dispatcher.Invoke(new Action(() => { rePswdTxt.ToolTip = value; })); }
        }

        /// <summary>Text of the terms link.</summary>
        public string Terms
        {
            get { return termsLink.Content.ToString(); }
            set { termsLink.Dispatcher.Invoke(new Action(() => { termsLink.Content = value; })); }
        }

        public string ButtonBackLabel
        {
            get { return btnBack.Content.ToString(); }
            set { btnBack.Dispatcher.Invoke(new Action(() => { btnBack.Content = value; })); }
        }

        public string ButtonNextLabel
        {
            get { return btnOK.Content.ToString(); }
            set { btnOK.Dispatcher.Invoke(new Action(() => { btnOK.Content = value; })); }
        }

        public string ButtonCancelLabel
        {
            get { return btnCancel.Content.ToString(); }
            set { btnCancel.Dispatcher.Invoke(new Action(() => { btnCancel.Content = value; })); }
        }

        public Brush BackgroundImage
        {
            get { return tcRegister.Background; }
            set { tcRegister.Dispatcher.Invoke(new Action(() => { tcRegister.Background = value; })); }
        }

        /// <summary>True runs the indeterminate animation.</summary>
        public bool IsProgress
        {
            get { return progressBar.IsIndeterminate; }
            set { progressBar.Dispatcher.Invoke(new Action(() => { progressBar.IsIndeterminate = value; })); }
        }

        // The field getters marshal their reads, since the helper reads them from its worker thread.
        public string UserId
        {
            get { return ReadInput(nameTxt); }
        }

        public string FirstName
        {
            get { return ReadInput(fNameTxt); }
        }

        public string LastName
        {
            get { return ReadInput(lNameTxt); }
        }

        public string Email
        {
            get { return ReadInput(emailTxt); }
        }

        public string Password
        {
            get { return ReadInput(pswdTxt); }
        }

        public string RePassword
        {
            get { return ReadInput(rePswdTxt); }
        }

        #endregion

        #region private methods

        private string ReadInput(Control input)
        {
            string temp = string.Empty;

            input.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        temp = (input is PasswordBox) ? ((PasswordBox)input).Password : ((TextBox)input).Text;
                    }));

            return temp;
        }

        private void ClearInput(Control input)
        {
            if (input is PasswordBox)
                ((PasswordBox)input).Password = string.Empty;
            else
                ((TextBox)input).Text = string.Empty;
        }

        #endregion

        #region Control Event Handlers

        void ButtonClicked(object sender, RoutedEventArgs e)
        {
            if (ButtonClick != null)
            {
                // Any sender other than btnCancel or btnOK is reported as Back.
                NavigateType type = NavigateType.Back;

                if (sender == btnCancel)
                    type = NavigateType.Cancel;
                else if (sender == btnOK)
                    type = NavigateType.Next;

                ButtonClick(this, type);
            }
        }

        void inputChanged(object sender, RoutedEventArgs e)
        {
            ResetErrorMark();
        }

        void termsLink_Click(object sender, RoutedEventArgs e)
        {
            if (LinkClick != null)
            {
                LinkClick(sender, termsLink.Content);
            }
        }
        #endregion
    }
}
