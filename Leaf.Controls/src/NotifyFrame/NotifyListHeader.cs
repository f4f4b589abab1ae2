/*
 * Draws a gradient header strip for the notification list and shows a pair of left/right buttons
 * only when the item count exceeds a configured number of visible rows. The buttons raise Scroll
 * with a small increment or decrement, and the owner does the actual list movement. The gradient
 * colours and mode pass straight through to the background control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RallaLix.Model.utils;
using NorvaLor;

namespace Leaf.Controls.NotifyFrame
{
    public class NotifyListHeader : UserControl
    {
        /// <summary>
        /// Backing store for ItemsCount; only the property setter updates the button bar.
        /// </summary>
        protected int itemscount;

        #region Constructor
        public NotifyListHeader()
        {

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
           
            Initialize();
        }
        #endregion

        #region Events
        public event ScrollEventHandler Scroll;
        #endregion

        #region Properties
        
        /// <summary>
        /// Setting the count toggles the button bar. With a VISIBLE_ROW_COUNT of 2, a count of 2
        /// hides it and 3 shows it. The value is stored as given, with no range check.
        /// </summary>
        public int ItemsCount
        {
            get { return this.itemscount; }
            set
            {
                this.itemscount = value;
                if (itemscount > Leaf.Controls.Properties.Settings.Default.VISIBLE_ROW_COUNT)
                {
                    notifyItemButtonBar.Visible = true;
                }
                else
                {
                    notifyItemButtonBar.Visible = false;
                }

                Update();
            }

        }
        

        public Color StartColor
        {
            get { return notifyheaderbackground.StartColor; }
            set { notifyheaderbackground.StartColor = value; }
        }

        public Color EndColor
        {
            get { return notifyheaderbackground.EndColor; }
            set { notifyheaderbackground.EndColor = value; }
        }
        public LinearGradientMode LinearGradientMode
        {
            get { return notifyheaderbackground.LinearGradientMode; }
            set { notifyheaderbackground.LinearGradientMode = value; }
        }
        #endregion
        #region Protected
        protected void Initialize()
        {
            SuspendLayout();

            SetStyle(ControlStyles.ResizeRedraw |
                     ControlStyles.StandardClick |
                     ControlStyles.UserMouse |
                     ControlStyles.StandardDoubleClick |
                     ControlStyles.AllPaintingInWmPaint | 
                     ControlStyles.OptimizedDoubleBuffer, true);
            InitializeScroll();


            ResumeLayout(false);
        }
       
        /// <summary>
        /// Builds the two 22x18 arrow buttons, wires each to a handler that raises Scroll, and adds
        /// them to the bar, left then right.
        /// </summary>
        protected void InitializeScroll()
        {
            notifyItemButtonBar.SuspendLayout();

            NotifyButton btnLeft = new NotifyButton();
            btnLeft.SetImage(NorvaLor.Resources.Arrow_Left);
            btnLeft.Size = new System.Drawing.Size(22, 18);
            btnLeft.SetToolTipText(Resources.NOTIFY_WINDOW_SCROLL_LEFT);
            btnLeft.Name = "leftBtn";
            btnLeft.Click += new System.EventHandler(leftBtn_Click);

            notifyItemButtonBar.AddButton(btnLeft);

            NotifyButton btnRight = new NotifyButton();
            btnRight.SetImage(NorvaLor.Resources.Arrow_Right);
            btnRight.Size = new System.Drawing.Size(22, 18);
            btnRight.SetToolTipText(Resources.NOTIFY_WINDOW_SCROLL_RIGHT);
            btnRight.Name = "rightBtn";
            btnRight.Click += new System.EventHandler(rightBtn_Click);

            notifyItemButtonBar.AddButton(btnRight);

            notifyItemButtonBar.ResumeLayout(true);
        }

        #endregion
        #region Events
        /// <summary>
        /// The left button maps to SmallIncrement. NewValue is always 0, so subscribers must go by
        /// the event type alone.
        /// </summary>
        protected void leftBtn_Click(object sender, System.EventArgs e)
        {

            if (Scroll != null)
            {
                Scroll(this, new ScrollEventArgs(ScrollEventType.SmallIncrement, 0));
            }

        }

        /// <summary>
        /// Mirror of the left button, with SmallDecrement.
        /// </summary>
        protected void rightBtn_Click(object sender, System.EventArgs e)
        {
            if (Scroll != null)
            {
                Scroll(this, new ScrollEventArgs(ScrollEventType.SmallDecrement, 0));
            }

        }
        #endregion


        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel scrollBarFrame;
        private NotifyHeaderBackground notifyheaderbackground;
        private NotifyItemButtonBar notifyItemButtonBar;
        
        
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Nests the button bar inside the gradient background, which fills an 18-pixel frame
        /// docked at the top. The bar starts at x 235 with zero width and is anchored on all sides,
        /// so it stretches with the header.
        /// </summary>
        private void InitializeComponent()
        {

            scrollBarFrame = new System.Windows.Forms.Panel();
            notifyheaderbackground = new NotifyHeaderBackground();
            notifyItemButtonBar = new NotifyItemButtonBar();

            scrollBarFrame.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(notifyheaderbackground)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyItemButtonBar
            // 
            this.notifyItemButtonBar.Location = new System.Drawing.Point(235, 0);
            this.notifyItemButtonBar.Size = new System.Drawing.Size(0, 18);
            this.notifyItemButtonBar.Name = "notifyItemButtonBar";
            this.notifyItemButtonBar.TabIndex = 4;
            this.notifyItemButtonBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // 
            // scrollBarFrame
            // 
            this.scrollBarFrame.Controls.Add(this.notifyheaderbackground);
            this.scrollBarFrame.Dock = System.Windows.Forms.DockStyle.Top;
            this.scrollBarFrame.Location = new System.Drawing.Point(0, 0);
            this.scrollBarFrame.Margin = new System.Windows.Forms.Padding(0);
            this.scrollBarFrame.Name = "scrollBarFrame";
            this.scrollBarFrame.Size = new System.Drawing.Size(249, 18);
            this.scrollBarFrame.TabIndex = 3;
            // 
            // notifyheaderbackground
            // 
            this.notifyheaderbackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notifyheaderbackground.EndColor = System.Drawing.SystemColors.InactiveCaption;
            this.notifyheaderbackground.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.notifyheaderbackground.Location = new System.Drawing.Point(0, 0);
            this.notifyheaderbackground.Margin = new System.Windows.Forms.Padding(0);
            this.notifyheaderbackground.Name = "notifyheaderbackground";
            this.notifyheaderbackground.Size = new System.Drawing.Size(249, 18);
            this.notifyheaderbackground.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(214)))), ((int)(((byte)(186)))));
            this.notifyheaderbackground.TabIndex = 2;
            this.notifyheaderbackground.TabStop = false;

            this.notifyheaderbackground.Controls.Add(this.notifyItemButtonBar);

            // 
            // NotifyListHeader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.scrollBarFrame);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NotifyListHeader";
            this.Size = new System.Drawing.Size(249, 18);

            scrollBarFrame.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(notifyheaderbackground)).EndInit();
            this.ResumeLayout(false);

        }

       
    }
}
