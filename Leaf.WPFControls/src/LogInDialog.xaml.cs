using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using Leaf.WPFControls.Utils;

namespace Leaf.WPFControls
{
    /// <summary>
    /// The login window: user (an editable list of the saved users), password, remember, and the
    /// links to create an account and to recover a forgotten one.
    /// </summary>
    public partial class LogInDialog : Window
    {
        #region Events

        /// <summary>The argument is true for Cancel and false for OK.</summary>
        public event DalvaViaEventHandler<bool> ButtonClick;
        /// <summary>The argument is true for the create link and false for the forgot link.</summary>
        public event DalvaViaEventHandler<bool> LinkClick;
        #endregion

        /// <summary>Replaced by the window's foreground, which ResetErrorMark restores.</summary>
        private Brush defaultForecolor = new SolidColorBrush();
        /// <summary>Saved users and their passwords, from InitializeUsers.</summary>
        private Hashtable users = new Hashtable();
        private string defaultUser = string.Empty;
        private string toolTipErrorMsg = string.Empty;

        #region Constructors

        public LogInDialog()
        {
            InitializeComponent();
            defaultForecolor = rootElement.Foreground;
        }

        #endregion

        #region UI Event Handlers

        /// <summary>
        /// As in ForgetAccDialog, the input handlers are attached on Loaded, so marks set before the
        /// window shows stay until the user types.
        /// </summary>
        private void Init(object sender, EventArgs e)
        {
            userCmb.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(userChanged));
            pswdTxt.PasswordChanged += inputChanged;
            Keyboard.Focus(userCmb);
        }

        private void UnInit(object sender, EventArgs e)
        {
            userCmb.RemoveHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(userChanged));
            pswdTxt.PasswordChanged -= inputChanged;
        }

        #endregion

        #region Internal Implementation

        /// <summary>Marks both fields.</summary>
        public void SetErrorMark()
        {
            SetErrorMark2();
            SetErrorMark1();
        }

        /// <summary>Marks the user field.</summary>
        public void SetErrorMark1()
        {
            nameLabel.Dispatcher.Invoke(new Action(() => { MarkLabel(nameLabel, userCmb); }));
        }

        /// <summary>Marks the password field.</summary>
        public void SetErrorMark2()
        {
            pswdLabel.Dispatcher.Invoke(new Action(() => { MarkLabel(pswdLabel, pswdTxt); }));
        }

        public void ResetErrorMark()
        {
            rootElement.Dispatcher.Invoke(new Action(
                () =>
                {
                    nameLabel.Foreground = defaultForecolor;
                    nameLabel.ToolTip = null;
                    pswdLabel.Foreground = defaultForecolor;
                    pswdLabel.ToolTip = null;
                }));
        }

        #endregion

        #region External implementation

        /// <summary>
        /// users maps each saved user to its password. With no lastUser the box shows defaultUser as
        /// a hint, which User reports as empty. A lastUser turns "remember" on.
        /// </summary>
        public void InitializeUsers(string lastUser, Hashtable users, string defaultUser)
        {
            userCmb.Dispatcher.Invoke(new Action(
                () =>
                {
                    ArrayList names = new ArrayList(users.Keys);
                    names.Sort();

                    this.users = users;
                    this.defaultUser = defaultUser;
                    userCmb.ItemsSource = names;
                    userCmb.Text = string.IsNullOrEmpty(lastUser) ? defaultUser : lastUser;
                    pswdTxt.Password = this.users[userCmb.Text] as string ?? string.Empty;
                    if (!string.IsNullOrEmpty(lastUser))
                        rememberChk.IsChecked = true;
                }));
        }

        /// <summary>Window Title</summary>
        public new string Title
        {
            get { return base.Title; }
            set { Dispatcher.Invoke(new Action(() => { base.Title = value; })); }
        }

        /// <summary>In window Title.</summary>
        public string ContentTitle
        {
            get { return titleText.Text; }
            set { titleText.Dispatcher.Invoke(new Action(() => { titleText.Text = value; })); }
        }

        /// <summary>Shown as the tooltip of a marked field's label.</summary>
        public string ToolTipErrorMsg
        {
            get { return toolTipErrorMsg; }
            set { toolTipErrorMsg = value; }
        }

        public string LabelName
        {
            get { return nameLabel.Text; }
            set { nameLabel.Dispatcher.Invoke(new Action(() => { nameLabel.Text = value; })); }
        }

        public string LabelPassword
        {
            get { return pswdLabel.Text; }
            set { pswdLabel.Dispatcher.Invoke(new Action(() => { pswdLabel.Text = value; })); }
        }

        public string LinkCreate
        {
            get { return createLink.Content.ToString(); }
            set { createLink.Dispatcher.Invoke(new Action(() => { createLink.Content = value; })); }
        }

        public string LinkForgot
        {
            get { return forgotLink.Content.ToString(); }
            set { forgotLink.Dispatcher.Invoke(new Action(() => { forgotLink.Content = value; })); }
        }

        public string ButtonOK
        {
            get { return btnOK.Content.ToString(); }
            set { btnOK.Dispatcher.Invoke(new Action(() => { btnOK.Content = value; })); }
        }

        public string ButtonCancel
        {
            get { return btnCancel.Content.ToString(); }
            set { btnCancel.Dispatcher.Invoke(new Action(() => { btnCancel.Content = value; })); }
        }

        public string CheckBoxRemember
        {
            get { return rememberChk.Content.ToString(); }
            set { rememberChk.Dispatcher.Invoke(new Action(() => { rememberChk.Content = value; })); }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return rootElement.Background as SolidColorBrush; }
            set { rootElement.Dispatcher.Invoke(new Action(() => { rootElement.Background = value; })); }
        }

        public Brush BackgroundImage
        {
            get { return layout.Background; }
            set { layout.Dispatcher.Invoke(new Action(() => { layout.Background = value; })); }
        }

        public string User
        {
            get
            {
                string temp = string.Empty;

                userCmb.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            temp = (userCmb.Text == defaultUser) ? string.Empty : userCmb.Text;
                        }));

                return temp;
            }
        }

        public string Password
        {
            get
            {
                string temp = string.Empty;
                pswdTxt.Dispatcher.Invoke(new Action(() => { temp = pswdTxt.Password; }));
                return temp;
            }
        }

        public bool IsRemember
        {
            get
            {
                bool temp = false;
                rememberChk.Dispatcher.Invoke(new Action(() => { temp = rememberChk.IsChecked == true; }));
                return temp;
            }
            set { rememberChk.Dispatcher.Invoke(new Action(() => { rememberChk.IsChecked = value; })); }
        }

        #endregion

        #region private methods

        private void MarkLabel(TextBlock label, Control input)
        {
            label.Foreground = new SolidColorBrush(Colors.Red);
            label.ToolTip = toolTipErrorMsg;
            Keyboard.Focus(input);
        }

        #endregion

        #region Control Event Handlers

        void ButtonClicked(object sender, RoutedEventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(this, sender == btnCancel);
            }
        }

        void LinkClicked(object sender, RoutedEventArgs e)
        {
            if (LinkClick != null)
            {
                LinkClick(this, sender == createLink);
            }
        }

        /// <summary>
        /// As in the options form: a saved user's password is filled in, other text clears it.
        /// </summary>
        void userChanged(object sender, TextChangedEventArgs e)
        {
            pswdTxt.Password = users[userCmb.Text] as string ?? string.Empty;
            ResetErrorMark();
        }

        void inputChanged(object sender, RoutedEventArgs e)
        {
            ResetErrorMark();
        }
        #endregion
    }
}
