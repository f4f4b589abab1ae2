/*
 * Provides a WPF dialog for recovering an account: a radio choice enables either the first text
 * box (password recovery) or the second (user-name recovery), and the host reads the entry back
 * through UserId, Email and IsPasswordRecovery. The host drives the dialog through methods and
 * setters for status text, icon, progress, button labels, error marks and tab selection, and
 * receives ButtonClick with a NavigateType and LinkClick with the link label's text. Nearly every
 * setter and method marshals its work with a synchronous Dispatcher.Invoke so it can be called
 * from a worker thread, then raises PropertyChanged with the name of the control it touched.
 * Typing in either box clears the red error marks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Threading;
using Leaf.WPFControls.Utils;

namespace Leaf.WPFControls
{
    public partial class ForgetAccDialog : Window, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised through OnPropertyChanged, usually with the internal control name (for example
        /// "btnOK") rather than the public property name; Title is the case that passes its own
        /// property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised from the notificationLabelStr3 click handler, carrying that label's current
        /// Content as a string.
        /// </summary>
        public event DalvaViaEventHandler<string> LinkClick;
        /// <summary>
        /// Carries Back, Next or Cancel, chosen in ButtonClicked by which button raised the click.
        /// </summary>
        public event DalvaViaEventHandler<NavigateType> ButtonClick;
        #endregion

        /// <summary>
        /// Brush that ResetErrorMark puts back on both labels. AfterInitializeComponent replaces
        /// this empty brush with the root element's foreground, so the empty brush is only in place
        /// during construction.
        /// </summary>
        private Brush defaultForecolor = new SolidColorBrush();

        #region Constructors

        /// <summary>
        /// The order is required: named controls exist only after InitializeComponent, and
        /// AfterInitializeComponent reads rootElement.Foreground, so it must run after the markup
        /// is loaded.
        /// </summary>
        public ForgetAccDialog()
        {
            InitializeComponent();
            InitializeResources();
            AfterInitializeComponent();
        }

        #endregion

        #region UI Event Handlers

        /// <summary>
        /// Attaches the input, radio and link handlers, then starts in password-recovery mode
        /// (first box enabled, second disabled) whatever the radio buttons currently show.
        /// </summary>
        private void Init(object sender, EventArgs e)
        {
            nameTxt.TextChanged += inputChanged;
            name2Txt.TextChanged += inputChanged;
            pswdRbtn.Checked += pswdRbtn_Checked;
            userRbtn.Checked += userRbtn_Checked;
            notificationLabelStr3.Click += notificationLabelStr3_Click;

            Keyboard.Focus(nameTxt);
            // initialize screen.
            EnableForgotPswd(true);
        }

        /// <summary>
        /// Releases any mouse or stylus capture held by the window and detaches the text-change and
        /// link handlers attached in Init.
        /// </summary>
        private void UnInit(object sender, EventArgs e)
        {
            this.ReleaseMouseCapture();
            this.ReleaseStylusCapture();

            nameTxt.TextChanged -= inputChanged;
            name2Txt.TextChanged -= inputChanged;
            notificationLabelStr3.Click -= notificationLabelStr3_Click;
        }

        #endregion

        #region Internal Implementation

        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// True selects tpRegister and false selects tpEntry; Invoke blocks the caller until the UI
        /// thread has applied the selection.
        /// </summary>
        public void SetRegisterTabActive(bool isactive)
        {
            if (isactive)
            {
                tpRegister.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        tpRegister.IsSelected = true;
                        OnPropertyChanged("tpRegister");
                    }));
            }
            else
            {
                tpEntry.Dispatcher.Invoke(new Action( 
                    () =>
                    {
                        tpEntry.IsSelected = true;
                        OnPropertyChanged("tpEntry");
                    }));
            }
        }

        /// <summary>
        /// Each button is set in its own Invoke call, so the three changes reach the UI thread one
        /// after another. For example, Initialize passes (false, true, true): Back disabled, Next
        /// and Cancel enabled.
        /// </summary>
        public void EnableButtons(bool back, bool next, bool cancel)
        {
            btnBack.Dispatcher.Invoke(new Action(
                () =>
                {
                    btnBack.IsEnabled = back;
                    OnPropertyChanged("btnBack");
                }));

            btnOK.Dispatcher.Invoke(new Action(
                () =>
                {
                    btnOK.IsEnabled = next;
                    OnPropertyChanged("btnOK");
                }));

            btnCancel.Dispatcher.Invoke(new Action(
                () =>
                {
                    btnCancel.IsEnabled = cancel;
                    OnPropertyChanged("btnCancel");
                }));
        }

        /// <summary>
        /// Clears both boxes and leaves focus in the first. Clearing text raises TextChanged, so
        /// inputChanged also resets the error marks once Init has attached it.
        /// </summary>
        public void ResetInputFields()
        {
            nameTxt.Dispatcher.Invoke(new Action(
                () =>
                {
                    nameTxt.Text = string.Empty;
                    Keyboard.Focus(nameTxt);
                    OnPropertyChanged("nameTxt");
                }));

            name2Txt.Dispatcher.Invoke(new Action(
                () =>
                {
                    name2Txt.Text = string.Empty;
                    OnPropertyChanged("name2Txt");
                }));
        }

        /// <summary>
        /// Pswd clears the first box, turns its label red and focuses it; Name does the same for
        /// the second box and label. Any other value falls through the switch and changes nothing.
        /// </summary>
        public void SetErrorMark(ForgetAccErrorType errorType, string error)
        {
            switch (errorType)
            {
                case ForgetAccErrorType.Pswd:
                    {                        
                         nameLabel.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    // The text is cleared before the label turns red because
                                    // clearing a non-empty box raises TextChanged, whose handler
                                    // calls ResetErrorMark; done in the other order, the red would
                                    // be undone at once.
                                    nameTxt.Text = string.Empty;
                                    nameLabel.Foreground = new SolidColorBrush(Colors.Red);
                                    Keyboard.Focus(nameTxt);
                                    OnPropertyChanged("nameLabel");
                                }));
                    }
                    break;
                case ForgetAccErrorType.Name:
                    {                        
                        name2Label.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    name2Txt.Text = string.Empty;
                                    name2Label.Foreground = new SolidColorBrush(Colors.Red);
                                    Keyboard.Focus(name2Txt);
                                    OnPropertyChanged("name2Label");
                                }));
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores both labels to the captured default foreground. It runs on every text change in
        /// either box through inputChanged, so an error mark lasts only until the user types.
        /// </summary>
        public void ResetErrorMark()
        {
            nameLabel.Dispatcher.Invoke(new Action(
                () =>
                {
                    nameLabel.Foreground = defaultForecolor;                    
                    OnPropertyChanged("nameLabel");
                }));

            name2Label.Dispatcher.Invoke(new Action(
                () =>
                {
                    name2Label.Foreground = defaultForecolor;
                    OnPropertyChanged("name2Label");
                }));
        }

        #endregion

        #region External implementation

        /// <summary>
        /// Sets the starting button state: Back disabled, Next and Cancel enabled.
        /// </summary>
        public void Initialize()
        {
            EnableButtons(false, true, true);
        }

        /// <summary>Window Title</summary>
        public new string Title
        {
            // The getters here read the controls directly without dispatching, so they must be
            // called on the UI thread; WPF dependency objects reject access from other threads.
            get { return base.Title; }
            set
            {
                // Hides Window.Title with new so that assignments through this type are marshalled
                // to the UI thread; assignments through a Window reference bypass this setter.
                Dispatcher.Invoke(new Action(
                        () =>
                        {
                            base.Title = value;
                            this.OnPropertyChanged("Title");
                        }));
            }
        }

        /// <summary>In window Title.</summary>
        public string ControlTitle
        {
            get { return titleText.Text; }
            set
            {
                titleText.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            titleText.Text = value;
                            OnPropertyChanged("titleText");
                        }));
            }
        }

        /// <summary>Description</summary>
        public string StatusDescription
        {
            get { return notificationLabelStr1.Text; }
            set
            {
                notificationLabelStr1.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            notificationLabelStr1.Text = value;
                            OnPropertyChanged("notificationLabelStr1");
                        }));
            }
        }

        /// <summary>Message</summary>
        public string StatusMessage
        {
            get { return notificationLabelStr2.Text; }
            set
            {
                notificationLabelStr2.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            notificationLabelStr2.Text = value;
                            OnPropertyChanged("notificationLabelStr2");
                        }));
            }
        }

        public string SupportEmailMessage
        {
            get { return notificationLabelStr3.Content.ToString(); }
            set
            {
                notificationLabelStr3.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            notificationLabelStr3.Content = value;
                            OnPropertyChanged("notificationLabelStr3");
                        }));
            }
        }

        /// <summary>
        /// A null image hides the icon and any other image shows it. Hidden keeps the icon's layout
        /// space, so the surrounding text does not shift when the icon toggles.
        /// </summary>
        public BitmapSource StatusIcon
        {
            get { return (BitmapSource)errorImage.Source; }
            set
            {
                errorImage.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            if (value == null)
                            {
                                errorImage.Visibility = System.Windows.Visibility.Hidden;
                            }
                            else
                            {
                                errorImage.Visibility = System.Windows.Visibility.Visible;
                            }
                            errorImage.Source = value;
                            OnPropertyChanged("errorImage");
                        }));
            }
        }

        public string NameLabel
        {
            get { return nameLabel.Text; }
            set
            {
                nameLabel.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            nameLabel.Text = value;
                            OnPropertyChanged("nameLabel");
                        }));
            }
        }

        public string Name2Label
        {
            get { return name2Label.Text; }
            set
            {
                name2Label.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            name2Label.Text = value;
                            OnPropertyChanged("name2Label");
                        }));
            }
        }

        public string PswdDescription
        {
            get { return pswdDescLabel.Text; }
            set
            {
                pswdDescLabel.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            pswdDescLabel.Text = value;
                            OnPropertyChanged("lNameLabel");
                        }));
            }
        }

        public string UserNameDescription
        {
            get { return userDescLabel.Text; }
            set
            {
                userDescLabel.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            userDescLabel.Text = value;
                            OnPropertyChanged("userDescLabel");
                        }));
            }
        }

        public string PswdRadio
        {
            get { return pswdRbtn.Content.ToString(); }
            set
            {
                pswdRbtn.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            pswdRbtn.Content = value;
                            OnPropertyChanged("pswdRbtn");
                        }));
            }
        }

        public string UserRadio
        {
            get { return userRbtn.Content.ToString(); }
            set
            {
                userRbtn.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            userRbtn.Content = value;
                            OnPropertyChanged("userRbtn");
                        }));
            }
        }

        public string ButtonBackLabel
        {
            get { return btnBack.Content.ToString(); }
            set
            {
                btnBack.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            btnBack.Content = value;
                            OnPropertyChanged("btnBack");
                        }));
            }
        }

        public string ButtonNextLabel
        {
            get { return btnOK.Content.ToString(); }
            set
            {
                btnOK.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            btnOK.Content = value;
                            OnPropertyChanged("btnOK");
                        }));
            }
        }

        public string ButtonCancelLabel
        {
            get { return btnCancel.Content.ToString(); }
            set
            {
                btnCancel.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            btnCancel.Content = value;
                            OnPropertyChanged("btnCancel");
                        }));
            }
        }

        /// <summary>
        /// The getter uses an as-cast, so it returns null when the root background is a brush other
        /// than a SolidColorBrush.
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            set
            {
                rootElement.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            rootElement.Background = value;
                            OnPropertyChanged("rootElement");
                        }));
            }
            get
            {
                return rootElement.Background as SolidColorBrush;
            }
        }

        /// <summary>
        /// Sets the tab control's background, so any Brush, such as an image brush, can be
        /// supplied, not only a colour.
        /// </summary>
        public Brush BackgroundImage
        {
            get { return tcRegister.Background; }
            set
            {
                tcRegister.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            tcRegister.Background = value;
                            OnPropertyChanged("tcRegister");
                        }));
            }
        }

        /// <summary>
        /// True starts the indeterminate animation. False stops it and leaves the bar at whatever
        /// Value it holds.
        /// </summary>
        public bool IsProgress
        {
            get { return progressBar.IsIndeterminate; }
            set
            {
                progressBar.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            progressBar.IsIndeterminate = value;
                            OnPropertyChanged("progressBar");
                        }));
            }
        }

        /// <summary>
        /// Unlike the other getters, this read is marshalled, so it can be called from a worker
        /// thread. Invoke is synchronous, so the closure has written temp before it is returned.
        /// </summary>
        public string UserId
        {
            get
            {
                string temp = string.Empty;

                nameTxt.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            temp = nameTxt.Text;
                        }));

                return temp;
            }
        }
        /// <summary>
        /// Reads the second text box with the same synchronous marshalling as UserId.
        /// </summary>
        public string Email
        {
            get
            {
                string temp = string.Empty;

                name2Txt.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            temp = name2Txt.Text;
                        }));

                return temp;
            }
        }

        /// <summary>
        /// True when the password radio button is checked, read on the UI thread through the same
        /// synchronous Invoke pattern.
        /// </summary>
        public bool IsPasswordRecovery
        {
            get
            {
                bool temp = false;

                pswdRbtn.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            temp = (bool)pswdRbtn.IsChecked;
                        }));

                return temp;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Merges three style dictionaries into the window's resources. When keys repeat, WPF looks
        /// up the most recently added merged dictionary first, so a later entry overrides an
        /// earlier one.
        /// </summary>
        private void InitializeResources()
        {
            ResourceDictionary themeresourcebtn = new ResourceDictionary();
            themeresourcebtn.Source = new Uri("/quadarex;component/Resources/TextBox35.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Add(themeresourcebtn);

            ResourceDictionary themeresourcechk = new ResourceDictionary();
            themeresourcechk.Source = new Uri("/quadarex;component/Resources/CheckBox35.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Add(themeresourcechk);

            ResourceDictionary themeresourcepb = new ResourceDictionary();
            themeresourcepb.Source = new Uri("/quadarex;component/Resources/Progressbar35.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Add(themeresourcepb);
        }

        /// <summary>
        /// Captures the root element's foreground as the normal label colour used by
        /// ResetErrorMark.
        /// </summary>
        private void AfterInitializeComponent()
        {
            defaultForecolor = rootElement.Foreground;
        }

        /// <summary>
        /// Keeps exactly one box enabled: true enables the first box, false the second. Focus moves
        /// to whichever box is enabled, so typing goes straight into the active field.
        /// </summary>
        void EnableForgotPswd(bool enable)
        {
            nameTxt.IsEnabled = enable;
            name2Txt.IsEnabled = !enable;

            if(enable)
                Keyboard.Focus(nameTxt);
            else
                Keyboard.Focus(name2Txt);
        }

        #endregion

        #region Control Event Handlers

        /// <summary>
        /// Does nothing when no handler is attached. The type defaults to Back, so any sender other
        /// than btnCancel or btnOK, including btnBack, is reported as Back.
        /// </summary>
        void ButtonClicked(object sender, RoutedEventArgs e)
        {
            if(ButtonClick!=null)
            {
                NavigateType type = NavigateType.Back;

                if(sender == btnCancel)
                    type = NavigateType.Cancel;
                else if(sender == btnOK)
                    type = NavigateType.Next;

                ButtonClick(this, type);
            }
        }

        /// <summary>
        /// Declared with RoutedEventArgs; delegate contravariance lets it handle TextChanged, whose
        /// TextChangedEventArgs derives from RoutedEventArgs.
        /// </summary>
        void inputChanged(object sender, RoutedEventArgs e)
        {
            ResetErrorMark();
        }

        /// <summary>
        /// Switches to password-recovery mode when its radio button becomes checked.
        /// </summary>
        void pswdRbtn_Checked(object sender, RoutedEventArgs e)
        {
            EnableForgotPswd(true);
        }

        /// <summary>
        /// Switches to user-name recovery, enabling the second box and disabling the first.
        /// </summary>
        void userRbtn_Checked(object sender, RoutedEventArgs e)
        {
            EnableForgotPswd(false);
        }

        /// <summary>
        /// Passes the clicked label itself as the sender, unlike ButtonClick, which passes the
        /// dialog, and sends the label's current text as the event value.
        /// </summary>
        void notificationLabelStr3_Click(object sender, RoutedEventArgs e)
        {
            if (LinkClick != null)
            {
                LinkClick(sender, notificationLabelStr3.Content.ToString());
            }
        }
        #endregion
    }
}
