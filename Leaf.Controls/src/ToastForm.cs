/*
 * A top-most tool window that shows the notifications held by its NotifyFrameControl and hides
 * itself again. Every IBaseWindow call is run through InvokeHelper on the owner form, or on the
 * toast itself when there is no owner. Show records the current foreground window, positions the
 * form from NotifyWndPosition and shows it only while items exist. Becoming visible starts
 * lifeTimer and gives the foreground back to the recorded window. The static openForms list stacks
 * several toasts: each one that loads pushes the earlier ones aside, and closing pulls them back.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RallaLix.Model.Collection;
using RallaLix.Model.utils;
using RallaLix.Model.utils.UI;

namespace Leaf.Controls
{
    using NotifyFrame;
    using Utils;
    public partial class ToastForm : Form, IBaseWindow
    {
        #region Fiels
        /// <summary>
        /// Shared by all toasts in the order they first loaded. Load shifts every entry already
        /// here, and FormClosed shifts back only the entries that come before the closing form.
        /// </summary>
        private static List<ToastForm> openForms = new List<ToastForm>();
        private FormAnimator animator;
        /// <summary>
        /// Captured in Show and handed back to SetForegroundWindow once the form becomes visible,
        /// so the window that was active before the toast appeared gets the foreground again.
        /// </summary>
        private IntPtr currentForegroundWindow;
        /// <summary>
        /// Filled by UpdateLocation on every Show. Its AnimationDirection picks the corner formula
        /// in SetLocation and the shift direction in Load and FormClosed.
        /// </summary>
        private NotifyWndPosition.Position startupLocation;
        public event EventHandler SafetyWindowEvent;
        #endregion Fiels

        #region interface IBaseWindow implementation

        #region Properties
        /// <summary>
        /// Reports plain visibility, so a toast hidden by the timer, Escape or the close command
        /// counts as not opened even though the form still exists.
        /// </summary>
        public bool IsOpened { get { return Visible; } }
        #endregion Properties
        /// <summary>
        /// SetLocation runs before base.Show so the form first appears already in place. With zero
        /// items only the foreground window and position are refreshed, and nothing is shown.
        /// </summary>
        public void Show()
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                currentForegroundWindow = Win32API.GetForegroundWindow();
                SetLocation();

                if (notifyFrameControl.ItemsCount > 0)
                    base.Show();
                return null;
            });
        }
        public void Hide()
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                base.Hide();
                return null;
            });
        }
        /// <summary>
        /// The lambda assigns the captured local and the method reads it after Invoke returns, so
        /// the returned value relies on the delegate having run by that point.
        /// </summary>
        public bool AddNotification(string marker, NotifyCtxItemArgs notification)
        {
            bool result = false;
            InvokeHelper.Invoke(Owner != null ? Owner : this, () => { return result = notifyFrameControl.AddNotification(marker, notification); });
            return result;
        }
        public void RemoveNotification(string marker)
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                notifyFrameControl.RemodeNotification(marker);
                return null;
            });
        }
        public void ClearNotifications()
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                notifyFrameControl.ClearNotifications();
                return null;
            });
        }
        public void RegisterContextMenus(ToolStripItem[] items)
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                notifyFrameControl.RegisterContextMenus(items);
                return null;
            });
        }
        public void UnRegisterContextMenus()
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                notifyFrameControl.UnRegisterContextMenus();
                return null;
            });
        }
        public void RegisterNotifyButtons(ProxyNotifyButton[] btns)
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                notifyFrameControl.RegisterNotifyButtons(btns);
                return null;
            });
        }
        public void UnRegisterNotifyButtons()
        {
            InvokeHelper.Invoke(Owner != null ? Owner : this, () =>
            {
                notifyFrameControl.UnRegisterNotifyButtons();
                return null;
            });
        }
        public void SetStatesImages(Image activeImg, Image inActiveImg)
        {
            notifyFrameControl.SetStatesImages(activeImg, inActiveImg);
        }
        /// <summary>
        /// Owner, icon and data are ignored. The toast is shown the same way as the parameterless
        /// Show, and a new DialogResultExt&lt;object&gt; is returned.
        /// </summary>
        public IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data)
        {
            Show();
            return new DialogResultExt<object>();
        }
        #endregion interface IBaseWindow implementation

        #region Color props
        /// <summary>
        /// Both colour properties pass straight through to notifyFrameControl, so they keep no
        /// value of their own on the form.
        /// </summary>
        public Color HeaderStartColor
        {
            get { return notifyFrameControl.HeaderStartColor; }
            set { notifyFrameControl.HeaderStartColor = value; }
        }
        public Color HeaderEndColor
        {
            get { return notifyFrameControl.HeaderEndColor; }
            set { notifyFrameControl.HeaderEndColor = value; }
        }
        #endregion Color props

        /// <summary>
        /// The timer interval comes from TOAST_TIMEOUT and the blend animation length from
        /// TOAST_DURATION. Initialize then wires the frame control's events, so every other
        /// constructor gets this same setup through this().
        /// </summary>
        public ToastForm()
        {
            InitializeComponent();

            lifeTimer.Interval = (int)Properties.Settings.Default.TOAST_TIMEOUT;
            animator = new FormAnimator(this,
                                        FormAnimator.AnimationMethod.Blend,
                                        Properties.Settings.Default.TOAST_DURATION,
                                        true);

            Initialize();
        }
        public ToastForm(Form oWner)
            : this()
        {
            this.Owner = oWner;
        }
        /// <summary>
        /// The lifetime overrides the settings interval after this() has run, and it is in
        /// milliseconds. A Windows Forms Timer rejects an interval below 1 with
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ToastForm(int lifetime)
            : this()
        {
            lifeTimer.Interval = lifetime;
        }
        /// <summary>
        /// Chains through the lifetime constructor, so the interval is set first and the owner
        /// second.
        /// </summary>
        public ToastForm(Form oWner, int lifetime)
            : this(lifetime)
        {
            this.Owner = oWner;
        }
        ~ToastForm()
        {
            Dispose(false);
        }

        /// <summary>
        /// The icon and caption set here are only a starting state. The first NotifyListChanged or
        /// Scrolled event replaces Text with the item range.
        /// </summary>
        protected void Initialize()
        {
            SuspendLayout();

            SetStyle(ControlStyles.ResizeRedraw
                | ControlStyles.StandardClick
                | ControlStyles.UserMouse
                | ControlStyles.StandardDoubleClick
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);

            Icon = NorvaLor.Resources.logged;
            Text = NorvaLor.Resources.DEFAULT_CAPTION;

            notifyFrameControl.LogoImage = NorvaLor.Resources.Dialog_Box_Picture_Dialog;
            notifyFrameControl.NotifyListChanged += new EventHandler<LeafQueueChangedEventArgs>(notifyFrameControl_NotifyListChanged);
            notifyFrameControl.Scroll += new ScrollEventHandler(notifyFrameControl_Scroll);
            notifyFrameControl.NotifyItemActivated += new MouseEventHandler(notifyFrameControl_NotifyItemActivated);
            notifyFrameControl.Scrolled += new EventHandler<LeafQueueChangedEventArgs>(notifyFrameControl_Scrolled);

            ResumeLayout(false);
        }
        /// <summary>
        /// Load fires only on the first Show, so a toast that is hidden and shown again is not
        /// restacked. For example, with Height 180 and direction Down, every earlier toast moves
        /// 185 pixels down, and then this form joins the list.
        /// </summary>
        protected void ToastForm_Load(object sender, EventArgs e)
        {
            foreach (ToastForm form in openForms)
            {
                if (startupLocation.AnimationDirection == FormAnimator.AnimationDirection.Down)
                    form.Top += (Height + 5);
                else
                    form.Top -= (Height + 5);
            }

            openForms.Add(this);
        }
        /// <summary>
        /// Undoes the shift this form's Load applied. It walks the list only up to this form and
        /// moves those earlier toasts back by this form's Height + 5. Toasts added later keep their
        /// positions.
        /// </summary>
        protected void ToastForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (ToastForm form in openForms)
            {
                if (form == this)
                    break;

                if (startupLocation.AnimationDirection == FormAnimator.AnimationDirection.Down)
                    form.Top -= (Height + 5);
                else
                    form.Top += (Height + 5);
            }
            openForms.Remove(this);
        }
        /// <summary>
        /// The toast hides only when the cursor is outside its client area. Otherwise the timer
        /// keeps running, and the check repeats every Interval until the pointer leaves.
        /// </summary>
        protected void lifeTimer_Tick(object sender, EventArgs e)
        {
            Point mp = PointToClient(Cursor.Position);
            if (!ClientRectangle.Contains(mp))
                HideWindow();
        }
        /// <summary>
        /// The timer runs only while the form is visible. Hiding stops it, so a toast that is shown
        /// again gets a full lifetime.
        /// </summary>
        protected void ToastForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                lifeTimer.Start();
                Win32API.SetForegroundWindow(currentForegroundWindow);
            }
            else
                lifeTimer.Stop();
        }
        /// <summary>
        /// Converts the zero-based visible range to one-based numbers clamped to the count. For
        /// example, from 0, to 4 and count 10 give "(1-5\10)". With count 0 both numbers become 0,
        /// the caption reads "(0-0\0)" and the window hides.
        /// </summary>
        protected void notifyFrameControl_NotifyListChanged(object sender, LeafQueueChangedEventArgs e)
        {
            int f = (e.CurrentItemFrom + 1) < e.ItemsCount
                            ? e.CurrentItemFrom + 1
                            : e.ItemsCount;
            int t = (e.CurrentItemTo + 1) < e.ItemsCount
                            ? e.CurrentItemTo + 1
                            : e.ItemsCount;

            this.Text = String.Format("{0}  ({1}-{2}\\{3})", NorvaLor.Resources.MY_APPs, f, t, e.ItemsCount);

            if (e.ItemsCount == 0) 
                HideWindow();
        }
        protected void notifyFrameControl_Scroll(object sender, ScrollEventArgs e)
        {
        }
        protected void notifyFrameControl_NotifyItemActivated(object sender, MouseEventArgs e)
        {
            Activate();
        }
        /// <summary>
        /// Uses the same range caption as NotifyListChanged but never hides, since scrolling does
        /// not change the number of items.
        /// </summary>
        protected void notifyFrameControl_Scrolled(object sender, LeafQueueChangedEventArgs e)
        {
            int f = (e.CurrentItemFrom + 1) < e.ItemsCount
                            ? e.CurrentItemFrom + 1
                            : e.ItemsCount;
            int t = (e.CurrentItemTo + 1) < e.ItemsCount
                            ? e.CurrentItemTo + 1
                            : e.ItemsCount;

            this.Text = String.Format("{0}  ({1}-{2}\\{3})", NorvaLor.Resources.MY_APPs, f, t, e.ItemsCount);
        }

        /// <summary>
        /// Goes through the public Hide, so it is marshalled by InvokeHelper like every other
        /// visibility change.
        /// </summary>
        protected void HideWindow()
        {
            Hide();
        }
        /// <summary>
        /// A new NotifyWndPosition is created and disposed on every call. The animator's direction
        /// is kept in step with the new startup position.
        /// </summary>
        protected void UpdateLocation()
        {
            using (var wPos = new NotifyWndPosition())
            {
                startupLocation = wPos.GetStartUpCoordinate();

                if (animator != null)
                    animator.Direction = startupLocation.AnimationDirection;
            }
        }
        /// <summary>
        /// The anchor's Location.Y feeds the horizontal coordinate and Location.X the vertical one.
        /// The Up and Left cases place the form above and to the left of the anchor with a 5-pixel
        /// gap. Down drops it below the anchor. Right puts it to the right of the anchor. Any other
        /// direction leaves Location unchanged.
        /// </summary>
        protected void SetLocation()
        {
            UpdateLocation();

            SuspendLayout();
            switch (startupLocation.AnimationDirection)
            {
                case FormAnimator.AnimationDirection.Up:
                    Location = new Point(startupLocation.Location.Y - this.Width - 5, startupLocation.Location.X - Height - 5);    
                    break;
                case FormAnimator.AnimationDirection.Down:
                    Location = new Point(startupLocation.Location.Y - this.Width - 5, startupLocation.Location.X + 5);
                    break;
                case FormAnimator.AnimationDirection.Left:
                    Location = new Point(startupLocation.Location.Y - this.Width - 5, startupLocation.Location.X - Height - 5);
                    break;
                case FormAnimator.AnimationDirection.Right:
                    Location = new Point(startupLocation.Location.Y + 5, startupLocation.Location.X - Height - 5);
                    break;
            }

            ResumeLayout(false);
        }

        /// <summary>
        /// For WM_SYSCOMMAND (0x0112), the low four bits of wParam are masked off before the
        /// command is compared. SC_CLOSE hides the form instead of closing it, so it stays in
        /// openForms and can be shown again. SC_MOVE is swallowed so the form stays where
        /// SetLocation put it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0112 && ((int)m.WParam & 0xFFF0) == 0xF060)
            {
                HideWindow();
                return;
            }
            if (m.Msg == 0x0112 && ((int)m.WParam & 0xFFF0) == 0xF010)    // Disable moving
                return;
            // On WM_STYLECHANGING (124), lParam points to a STYLESTRUCT, and 0x08000008 is ORed
            // into both the old and the new style before the change goes on. As extended styles
            // these bits are WS_EX_NOACTIVATE and WS_EX_TOPMOST.
            if (m.Msg == 124)
            {
                STYLESTRUCT s = (STYLESTRUCT)Marshal.PtrToStructure(m.LParam, typeof(STYLESTRUCT));
                s.styleOld |= 0x08000008;
                s.styleNew |= 0x08000008;
                Marshal.StructureToPtr(s, m.LParam, false);
            }

            base.WndProc(ref m);
        }
        /// <summary>
        /// KeyPreview is on in the designer, so Escape (27) reaches the form even while a child
        /// control has focus.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == 27)
                HideWindow();
        }

        #region notifyFrameControl component events
        /// <summary>
        /// Each of these events adds and removes handlers directly on notifyFrameControl. The form
        /// keeps no handler list of its own.
        /// </summary>
        public event MouseEventHandler NotifyItemClicked
        {
            add { notifyFrameControl.NotifyItemClicked += value; }
            remove { notifyFrameControl.NotifyItemClicked -= value; }
        }
        public event MouseEventHandler NotifyItemActivated
        {
            add { notifyFrameControl.NotifyItemActivated += value; }
            remove { notifyFrameControl.NotifyItemActivated -= value; }
        }
        public event EventHandler NotifyItemDeactivated
        {
            add { notifyFrameControl.NotifyItemDeactivated += value; }
            remove { notifyFrameControl.NotifyItemDeactivated -= value; }
        }
        public event EventHandler<NotifyItemActivatingEventArgs> NotifyItemActivating
        {
            add { notifyFrameControl.NotifyItemActivating += value; }
            remove { notifyFrameControl.NotifyItemActivating -= value; }
        }
        public event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating
        {
            add { notifyFrameControl.NotifyItemDeactivating += value; }
            remove { notifyFrameControl.NotifyItemDeactivating -= value; }
        }
        public event System.ComponentModel.CancelEventHandler ContextMenuShowing
        {
            add { notifyFrameControl.ContextMenuShowing += value; }
            remove { notifyFrameControl.ContextMenuShowing -= value; }
        }
        public event EventHandler NotifyItemUpdated
        {
            add { notifyFrameControl.NotifyItemUpdated += value; }
            remove { notifyFrameControl.NotifyItemUpdated -= value; }
        }
        #endregion notifyFrameControl component events
    }
}
