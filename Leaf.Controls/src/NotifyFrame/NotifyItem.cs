/*
 * Shows one notification as a row inside a group box: a state picture on the left, an ellipsizing
 * text label and, when buttons are given, a button bar at the top right. Construction runs in a
 * chain: designer layout, then event wiring in Initialize, then picture sizing from the two state
 * images, then button creation and placement. The label's activation and click events are
 * re-raised as the item's own events, and setting Notification copies its text into the label and
 * raises NotifyItemUpdated. UpdateState switches the picture and the label look together, and
 * UpdateToolBarButtonState enables or disables a bar button found by name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RallaLix.Model.utils;
using RallaLix.Model.Collection;

namespace Leaf.Controls.NotifyFrame
{
    /// <summary>
    /// 通知アイテム
    /// </summary>
    public class NotifyItem : NotifyBaseItem
    {
        #region Fields (7)

        /// <summary>
        /// Upper bound for the picture width; the narrower state image is used when it is smaller.
        /// </summary>
        protected const int maxPctState = 54;
        protected const int buttonbarrmarging = 5;

        protected Image activeImg;
        protected Image inActiveImg;
        private System.ComponentModel.IContainer components;
        private GroupBox notifyborder;
        private AutoEllipsisLabel notifyText;
        private PictureBox pctDevice;
        private NotifyItemButtonBar notifyItemButtonBar;

        #endregion Fields 

        #region Constructors (2)

        public NotifyItem()
        {
            InitializeComponent();
            Initialize();
        }
        public NotifyItem(Image activeImg, Image inActiveImg)
            : this()
        {
            ((System.ComponentModel.ISupportInitialize)(this.pctDevice)).BeginInit();
            pctDevice.BackgroundImage = this.inActiveImg = inActiveImg;
            this.activeImg = activeImg;

            // Both images must be non-null because their widths are read. With images 64 and 48
            // wide the picture becomes 48 wide; with two 80-wide images it is capped at 54.
            pctDevice.Width = Math.Min(maxPctState, Math.Min(activeImg.Width, inActiveImg.Width)); 
            // Places the text right after the picture: a picture at X=2 that is 48 wide puts the
            // text at X=50.
            notifyText.Location = new Point(pctDevice.Width + pctDevice.Location.X, this.notifyText.Location.Y);
            ((System.ComponentModel.ISupportInitialize)(this.pctDevice)).EndInit();
        }
        /// <summary>
        /// 通知アイテムを初期化します。
        /// </summary>
        /// <param name="btns">ボタンリスト</param>
        /// <param name="activeImg">アクティブ時の画像</param>
        /// <param name="inActiveImg">非アクティブ時の画像</param>
        public NotifyItem(ProxyNotifyButton[] btns, Image activeImg, Image inActiveImg)
            : this(activeImg, inActiveImg)
        {
            notifyborder.SuspendLayout();
            this.SuspendLayout();
            // With at least one button, the bar goes at Y=12 with height 23 and the text moves
            // down to Y=35 so the two do not overlap; with none, the layout stays as the designer
            // set it.
            if (btns.Length > 0)
            {
                notifyItemButtonBar.Location = new Point(notifyText.Width, 12);
                notifyItemButtonBar.Height = 23;
                notifyText.Location = new Point(notifyText.Location.X, notifyItemButtonBar.Height + notifyItemButtonBar.Location.Y);

            }
            foreach (ProxyNotifyButton proxy in btns)
            {
                NotifyButton nBtn = new NotifyButton();
                nBtn.Click += new EventHandler(btn_Click);
                nBtn.SetImage(proxy.Image);
                nBtn.Proxy  = proxy;
                nBtn.Name   = proxy.Name;
                // Every button starts disabled; UpdateToolBarButtonState enables it later by the
                // Name set just above.
                nBtn.Enabled = false;
                nBtn.SetToolTipText(proxy.ToolTip);
                notifyItemButtonBar.AddButton(nBtn);
            }
            // Right-aligns the bar using its width after the buttons are added: with the default
            // border right edge of 174 and a 50-wide bar, X=119.
            notifyItemButtonBar.Location = new Point(this.notifyborder.Right - notifyItemButtonBar.Width - buttonbarrmarging, notifyItemButtonBar.Location.Y);
            this.notifyborder.SizeChanged += new EventHandler(notifyborder_SizeChanged);
            notifyborder.ResumeLayout(true);
            this.ResumeLayout(true);
        }


        #endregion Constructors 

        #region Properties (1)

        public override NotifyCtxItemArgs Notification
        {
            get { return notification; }
            set
            {
                // A null notification clears the label instead of failing; the value is stored and
                // NotifyItemUpdated is raised in either case.
                if (value != null)
                {
                    notifyText.Text = value.Notification;
                }
                else
                {
                    notifyText.Text = string.Empty;
                }
                notification = value;
                OnUpdated();
            }
        }

        #endregion Properties 

        #region Eventss (5)

        // Public Events (5) 

        public override event EventHandler<NotifyItemActivatingEventArgs> NotifyItemActivating;

        public override event MouseEventHandler NotifyItemActivated;

        public override event EventHandler<NotifyItemDeactivatingEventArgs> NotifyItemDeactivating;

        public override event EventHandler NotifyItemDeactivated;

        /// <summary>
        /// Clicks are re-raised with this item as sender, while the four activation events pass on
        /// the label's sender unchanged.
        /// </summary>
        public override event MouseEventHandler NotifyItemClicked;

        /// <summary>
        /// 表現状態が変わったときに発生します。
        /// </summary>
        public override event EventHandler NotifyItemUpdated;

        #endregion Events 

        #region Methods (9)

        // Protected Methods (8) 

        /// <summary>
        /// 初期化します。
        /// </summary>
        protected void Initialize()
        {
            this.SuspendLayout();
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.StandardClick | ControlStyles.UserMouse | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // The label's events are forwarded by the handlers further down, which re-raise them
            // only when the item has subscribers.
            notifyText.MouseClick += new MouseEventHandler(notifyText_MouseClick);

            notifyText.NotifyItemActivating += new EventHandler<NotifyItemActivatingEventArgs>(notifyText_NotifyItemActivating);
            notifyText.NotifyItemActivated += new MouseEventHandler(notifyText_NotifyItemActivated);
            notifyText.NotifyItemDeactivating += new EventHandler<NotifyItemDeactivatingEventArgs>(notifyText_NotifyItemDeactivating);
            notifyText.NotifyItemDeactivated += new EventHandler(notifyText_NotifyItemDeactivated);

            this.ResumeLayout(false);
        }

        protected void OnUpdated()
        {
            if (NotifyItemUpdated != null) NotifyItemUpdated(this, new EventArgs());
        }

        // Public Methods (1) 

        /// <summary>
        /// 表現状態を切り替えます。
        /// </summary>
        /// <param name="isactive">アクティブかどうか</param>
        public void UpdateState(bool isactive)
        {
            ((System.ComponentModel.ISupportInitialize)(this.pctDevice)).BeginInit();
            // Picks the image for the new state, then gives the label the same state so picture
            // and text switch together.
            if (isactive)
            {
                pctDevice.BackgroundImage = this.activeImg;
            }
            else
            {
                pctDevice.BackgroundImage = this.inActiveImg;
            }
            ((System.ComponentModel.ISupportInitialize)(this.pctDevice)).EndInit();

            //表現状態を変更する
            notifyText.UpdateState(isactive);
        }

        public void UpdateToolBarButtonState(bool isactive,string btnId)
        {
            // Buttons are found by Name, set from the proxy's Name in the constructor; an unknown
            // id gives -1 and is ignored. An isactive of true enables the button.
            int idx = this.notifyItemButtonBar.Controls.IndexOfKey(btnId );
            if (idx > -1)
            {
                ((NotifyButton)this.notifyItemButtonBar.Controls[idx]).SetDisable(!isactive);
            }
        }

        // Private Methods (5) 

        protected void notifyborder_SizeChanged(object sender, EventArgs e)
        {
            
        }

        protected void btn_Click(object sender, EventArgs e)
        {
            // Hands the click to the proxy attached in the constructor; a button with no proxy
            // does nothing.
            ProxyNotifyButton proxy = ((NotifyButton)sender).Proxy;
            if (proxy != null)
            {
                proxy.DoEvent(sender, e);
            }
        }

        protected void notifyText_MouseClick(object sender, MouseEventArgs e)
        {
            if (NotifyItemClicked != null) NotifyItemClicked(this, e);
        }

        protected void notifyText_NotifyItemDeactivated(object sender, EventArgs e)
        {
            if (NotifyItemDeactivated != null) NotifyItemDeactivated(sender, e);
        }

        protected void notifyText_NotifyItemActivated(object sender, MouseEventArgs e)
        {
            if (NotifyItemActivated != null) NotifyItemActivated(sender, e);
        }

        protected void notifyText_NotifyItemDeactivating(object sender, NotifyItemDeactivatingEventArgs e)
        {
            if (NotifyItemDeactivating != null) NotifyItemDeactivating(sender, e);
        }

        protected void notifyText_NotifyItemActivating(object sender, NotifyItemActivatingEventArgs e)
        {
            if (NotifyItemActivating != null) NotifyItemActivating(sender, e);
        }

        #endregion Methods

        #region IDisposable Member

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Forms Designer generated code

        /// <summary>
        /// The group box sits 5 pixels above the item and is 52 high, so its bottom lands at 47,
        /// the item's own height.
        /// </summary>
        private void InitializeComponent()
        {
            this.notifyborder = new System.Windows.Forms.GroupBox();
            this.notifyItemButtonBar = new NotifyItemButtonBar();
            this.pctDevice = new System.Windows.Forms.PictureBox();
            this.notifyText = new AutoEllipsisLabel();
            this.notifyborder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyborder
            // 
            this.notifyborder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.notifyborder.BackColor = System.Drawing.SystemColors.Control;
            this.notifyborder.Controls.Add(this.notifyItemButtonBar);
            this.notifyborder.Controls.Add(this.pctDevice);
            this.notifyborder.Controls.Add(this.notifyText);
            this.notifyborder.Location = new System.Drawing.Point(0, -5);
            this.notifyborder.Margin = new System.Windows.Forms.Padding(0);
            this.notifyborder.Name = "notifyborder";
            this.notifyborder.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.notifyborder.Size = new System.Drawing.Size(174, 52);
            this.notifyborder.TabIndex = 0;
            this.notifyborder.TabStop = false;
            // 
            // notifyItemButtonBar
            // 
            this.notifyItemButtonBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.notifyItemButtonBar.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.notifyItemButtonBar.BackColor = System.Drawing.Color.Transparent;
            this.notifyItemButtonBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.notifyItemButtonBar.Location = new System.Drawing.Point(0, 0);
            this.notifyItemButtonBar.Name = "notifyItemButtonBar";
            this.notifyItemButtonBar.Size = new System.Drawing.Size(0, 0);
            this.notifyItemButtonBar.TabIndex = 2;
            // 
            // pctDevice
            // 
            this.pctDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.pctDevice.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pctDevice.Location = new System.Drawing.Point(2, 8);
            this.pctDevice.Name = "pctDevice";
            this.pctDevice.Size = new System.Drawing.Size(0, 41);
            this.pctDevice.TabIndex = 1;
            this.pctDevice.TabStop = false;
            // 
            // notifyText
            // 
            this.notifyText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.notifyText.AutoEllipsis = true;
            this.notifyText.BackColor = System.Drawing.SystemColors.Control;
            this.notifyText.Cursor = System.Windows.Forms.Cursors.Default;
            this.notifyText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.notifyText.ForeColor = System.Drawing.SystemColors.WindowText;
            this.notifyText.Location = new System.Drawing.Point(57, 8);
            this.notifyText.Name = "notifyText";
            this.notifyText.Size = new System.Drawing.Size(114, 8);
            this.notifyText.TabIndex = 0;
            this.notifyText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NotifyItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.Controls.Add(this.notifyborder);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NotifyItem";
            this.Size = new System.Drawing.Size(174, 47);
            this.notifyborder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pctDevice)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
