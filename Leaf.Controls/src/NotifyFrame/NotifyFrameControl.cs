/*
 * A Windows Forms control that shows a notification list beside a logo. A picture box is docked to
 * the left, a gradient header is docked to the top, and the list frame is anchored to fill the
 * remaining area. Adding, removing and clearing notifications goes to the list frame, and each
 * call then copies the list's count into the header. Scrolls on the header are turned into
 * ScrollUp or ScrollDown calls on the list, and list changes repaint the header at once. Every
 * public event is an accessor onto a child control's event, and some of these accessors skip a
 * disposed child.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RallaLix.Model.utils;

using RallaLix.Model;
using RallaLix.Model.Collection;

#endregion

namespace Leaf.Controls.NotifyFrame
{
    /// <summary>
    /// 通知フレームコントロール
    /// </summary>
    public class NotifyFrameControl : NotifyBaseFrameControl
    {
        #region Fields (3)

        private System.ComponentModel.IContainer components;
        private Panel pFrame;
        private PictureBox pctLogo;
        private NotifyListFrame notifyListFrame;
        private NotifyListHeader notifyListHeader;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// <see cref="NotifyFrameControl"/>クラスのデフォルトコンストラクタです。
        /// </summary>
        public NotifyFrameControl()
        {
            // Initialize must run after InitializeComponent, because it uses notifyListHeader and
            // notifyListFrame, which are only created there.
            InitializeComponent();

            Initialize();
        }

        #endregion Constructors

        #region Methods (3)

        // Private Methods (3) 

        protected void notifyListHeader_Scroll(object sender, ScrollEventArgs e)
        {
            // Only SmallIncrement scrolls up. Every other scroll type, including SmallDecrement
            // and the Large variants, scrolls down.
            if (e.Type == ScrollEventType.SmallIncrement) { notifyListFrame.ScrollUp(); return; }
            notifyListFrame.ScrollDown();
        }

        /// <summary>
        /// Initialize subscribes this handler to the list frame's NotifyItemClicked. Handlers added
        /// through the public NotifyItemClicked event are attached to that same list event, so they
        /// run alongside this one.
        /// </summary>
        protected void notifyListFrame_NotifyItemClicked(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// This handler only repaints the header. The header's count is set only by
        /// AddNotification, RemodeNotification and ClearNotifications, so it repaints with the last
        /// count one of them copied.
        /// </summary>
        protected void notifyListFrame_NotifyListChanged(object sender, LeafQueueChangedEventArgs e)
        {
            // Invalidate only queues a repaint; Update paints at once, so the header shows the new
            // count before the handler returns.
            notifyListHeader.Invalidate();
            notifyListHeader.Update();
        }

        /// <summary>
        /// Call this once, after InitializeComponent. A second call would subscribe both handlers
        /// again, so each list click and each list change would run them twice.
        /// </summary>
        protected void Initialize()
        {
            this.SuspendLayout();
            // With AllPaintingInWmPaint and OptimizedDoubleBuffer, painting is done in WM_PAINT
            // into a buffer, which reduces flicker. ResizeRedraw repaints the whole control on
            // every resize rather than only the newly exposed area.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.StandardClick | ControlStyles.UserMouse | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // This overrides the designer start colour (212, 214, 186), because Initialize runs
            // after InitializeComponent.
            notifyListHeader.StartColor = Color.White;
            
            notifyListFrame.NotifyItemClicked +=new MouseEventHandler(notifyListFrame_NotifyItemClicked);
            notifyListFrame.NotifyListChanged +=new EventHandler<LeafQueueChangedEventArgs>(notifyListFrame_NotifyListChanged);

            // Passing false resumes layout without forcing the pending layout to run immediately.
            this.ResumeLayout(false);
        }

        #endregion Methods

        #region Properties (4)

        /// <summary>
        /// The picture box uses StretchImage, so any image is scaled to the 42-pixel-wide column at
        /// the control's full height.
        /// </summary>
        public override Image LogoImage
        {
            get { return pctLogo.Image; }
            set { pctLogo.Image = value; }
        }

        /// <summary>
        /// The count is read from the list frame rather than from the header's copy, so it is
        /// current even if the header has not been resynced.
        /// </summary>
        public override int ItemsCount
        {
            get { return notifyListFrame.ItemsCount; }
        }

        /// <summary>
        /// This overrides the White that Initialize sets, because the constructor has already run
        /// by the time a caller can set it.
        /// </summary>
        public Color HeaderStartColor
        {
            get { return notifyListHeader.StartColor; }
            set { notifyListHeader.StartColor = value; }
        }

        public Color HeaderEndColor
        {
            get { return notifyListHeader.EndColor; }
            set { notifyListHeader.EndColor = value; }
        }

        public void SetStatesImages(Image activeImg, Image inActiveImg)
        {
            notifyListFrame.SetStatesImages(activeImg, inActiveImg);
        }

        /// <summary>
        /// This returns the list frame's AddItem result unchanged, and the header count is copied
        /// whether that result is true or false.
        /// </summary>
        public override bool AddNotification(string marker, NotifyCtxItemArgs notification)
        {
            
                // Every item added from here uses the FlashButton type.
                bool ret = this.notifyListFrame.AddItem(marker, notification, NotifyItemType.FlashButton);
                // The header keeps its own count, so it is copied from the list after every add,
                // remove and clear. A new mutating method must do the same or the header goes
                // stale.
                this.notifyListHeader.ItemsCount = this.notifyListFrame.ItemsCount;
                return ret;
        }

        /// <summary>
        /// The list frame decides what happens when no item has this marker. The count is copied to
        /// the header in either case.
        /// </summary>
        public override void RemodeNotification(string marker)
        {
            this.notifyListFrame.RemoveItem(marker);
            this.notifyListHeader.ItemsCount = this.notifyListFrame.ItemsCount;
        }

        public override void ClearNotifications()
        {
            this.notifyListFrame.Clear();
            this.notifyListHeader.ItemsCount = this.notifyListFrame.ItemsCount;
        }

        /// <summary>
        /// Registration of context menus and buttons passes straight to the list frame, and this
        /// control keeps no reference to the arrays.
        /// </summary>
        public void RegisterContextMenus(ToolStripItem[] items)
        {
            this.notifyListFrame.RegisterContextMenus(items);
        }

        public void UnRegisterContextMenus()
        {
            this.notifyListFrame.UnRegisterContextMenus();
        }

        public void RegisterNotifyButtons(ProxyNotifyButton[] btns)
        {
            this.notifyListFrame.RegisterNotifyButtons(btns);
        }

        public void UnRegisterNotifyButtons()
        {
            this.notifyListFrame.UnRegisterNotifyButtons();
        }

        #endregion Properties 

        #region Eventss (3)

        public override event EventHandler<LeafQueueChangedEventArgs> NotifyListChanged
        {
            // If the list frame is null or disposed, the subscription or removal is silently
            // dropped and the handler never fires.
            add { if (notifyListFrame != null && !notifyListFrame.IsDisposed)notifyListFrame.NotifyListChanged += value; }
            remove { if (notifyListFrame != null && !notifyListFrame.IsDisposed)notifyListFrame.NotifyListChanged -= value; }
        }

        // Custom (3) 

        public event ScrollEventHandler Scroll
        {
            // The designer also wires the header's Scroll to notifyListHeader_Scroll, so handlers
            // added here run in addition to the internal scrolling. The internal handler was
            // subscribed first, in InitializeComponent.
            add { if (notifyListHeader != null && !notifyListHeader.IsDisposed)notifyListHeader.Scroll += value; }
            remove { if (notifyListHeader != null && !notifyListHeader.IsDisposed)notifyListHeader.Scroll -= value; }
        }

        public event EventHandler<LeafQueueChangedEventArgs> Scrolled
        {
            // Only IsDisposed is checked here; after disposal, adding or removing a handler has no
            // effect.
            add { if(!notifyListFrame.IsDisposed)notifyListFrame.Scrolled += value; }
            remove { if(!notifyListFrame.IsDisposed)notifyListFrame.Scrolled -= value; }
        }

        /// <summary>
        /// These events are wired straight to the list frame, so handlers receive the list's
        /// sender, not this control.
        /// </summary>
        public event MouseEventHandler NotifyItemActivated
        {
            // The add and remove accessors here, and in the events below, have no null or disposed
            // check. Subscribing after the list frame is disposed calls directly into that
            // disposed control.
            add { this.notifyListFrame.NotifyItemActivated += value; }
            remove { this.notifyListFrame.NotifyItemActivated -= value; }
        }

        public event EventHandler NotifyItemDeactivated
        {
            add { this.notifyListFrame.NotifyItemDeactivated += value; }
            remove { this.notifyListFrame.NotifyItemDeactivated -= value; }
        }

        public event EventHandler<NotifyItemActivatingEventArgs > NotifyItemActivating
        {
            add { this.notifyListFrame.NotifyItemActivating += value; }
            remove { this.notifyListFrame.NotifyItemActivating -= value; }
        }

        public event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating
        {
            add { this.notifyListFrame.NotifyItemDeactivating += value; }
            remove { this.notifyListFrame.NotifyItemDeactivating -= value; }
        }

        /// <summary>
        /// The internal notifyListFrame_NotifyItemClicked is also attached to this list event, so
        /// an external handler added here never replaces it.
        /// </summary>
        public event MouseEventHandler  NotifyItemClicked
        {
            add { this.notifyListFrame.NotifyItemClicked += value; }
            remove { this.notifyListFrame.NotifyItemClicked -= value; }
        }

        public event CancelEventHandler ContextMenuShowing
        {
            add { this.notifyListFrame.ContextMenuShowing += value; }
            remove { this.notifyListFrame.ContextMenuShowing -= value; }
        }

        public event EventHandler NotifyItemUpdated
        {
            add { this.notifyListFrame.NotifyItemUpdated += value; }
            remove { this.notifyListFrame.NotifyItemUpdated -= value; }
        }

        #endregion Events 

        #region Windows Forms Designer generated Code (2)

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.pFrame = new System.Windows.Forms.Panel();
            this.notifyListFrame = new NotifyListFrame();
            this.notifyListHeader = new NotifyListHeader();
            this.pctLogo = new System.Windows.Forms.PictureBox();
            this.pFrame.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // pFrame
            // 
            this.pFrame.Controls.Add(this.notifyListFrame);
            this.pFrame.Controls.Add(this.notifyListHeader);
            this.pFrame.Controls.Add(this.pctLogo);
            this.pFrame.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pFrame.Location = new System.Drawing.Point(0, 0);
            this.pFrame.Name = "pFrame";
            this.pFrame.Size = new System.Drawing.Size(330, 165);
            this.pFrame.TabIndex = 0;
            // 
            // notifyListFrame
            // 
            this.notifyListFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.notifyListFrame.Location = new System.Drawing.Point(42, 18);
            this.notifyListFrame.Margin = new System.Windows.Forms.Padding(0);
            this.notifyListFrame.Name = "notifyListFrame";
            this.notifyListFrame.Size = new System.Drawing.Size(288, 147);
            this.notifyListFrame.TabIndex = 2;
            // 
            // notifyListHeader
            // 
            this.notifyListHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.notifyListHeader.EndColor = System.Drawing.SystemColors.InactiveCaption;
            this.notifyListHeader.ItemsCount = 0;
            this.notifyListHeader.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.notifyListHeader.Location = new System.Drawing.Point(42, 0);
            this.notifyListHeader.Margin = new System.Windows.Forms.Padding(0);
            this.notifyListHeader.Name = "notifyListHeader";
            this.notifyListHeader.Size = new System.Drawing.Size(288, 18);
            this.notifyListHeader.StartColor = System.Drawing.Color.FromArgb(212, 214, 186);
            this.notifyListHeader.TabIndex = 1;
            this.notifyListHeader.Scroll += new System.Windows.Forms.ScrollEventHandler(this.notifyListHeader_Scroll);
            // 
            // pctLogo
            // 
            this.pctLogo.Dock = System.Windows.Forms.DockStyle.Left;
            this.pctLogo.Location = new System.Drawing.Point(0, 0);
            this.pctLogo.Name = "pctLogo";
            this.pctLogo.Size = new System.Drawing.Size(42, 165);
            this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pctLogo.TabIndex = 0;
            this.pctLogo.TabStop = false;
            // 
            // NotifyFrameControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pFrame);
            this.Name = "NotifyFrameControl";
            this.Size = new System.Drawing.Size(330, 165);
            this.pFrame.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pctLogo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Windows Forms Designer generated Code 
        #region IDisposable Member

        /// <summary>
        /// components is disposed only when it is non-null and disposing is true. When Dispose is
        /// called from a finalizer, disposing is false, and only base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child controls in Controls are disposed by base.Dispose; components holds only
            // non-control components.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
