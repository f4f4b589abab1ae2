namespace Leaf.Controls
{
    using NotifyFrame;
    partial class ToastForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

      
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lifeTimer = new System.Windows.Forms.Timer(this.components);
            this.notifyFrameControl = new Leaf.Controls.NotifyFrame.NotifyFrameControl();
            this.SuspendLayout();
            // 
            // lifeTimer
            // 
            this.lifeTimer.Tick += new System.EventHandler(this.lifeTimer_Tick);
            // 
            // notifyFrameControl
            // 
            this.notifyFrameControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notifyFrameControl.HeaderEndColor = System.Drawing.SystemColors.InactiveCaption;
            this.notifyFrameControl.HeaderStartColor = System.Drawing.Color.White;
            this.notifyFrameControl.Location = new System.Drawing.Point(0, 0);
            this.notifyFrameControl.LogoImage = null;
            this.notifyFrameControl.Name = "notifyFrameControl";
            this.notifyFrameControl.Size = new System.Drawing.Size(324, 156);
            this.notifyFrameControl.TabIndex = 1;
            // 
            // ToastForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 156);
            this.Controls.Add(this.notifyFrameControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(330, 180);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(330, 180);
            this.Name = "ToastForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DalvaVia Remote";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ToastForm_Load);
            this.VisibleChanged += new System.EventHandler(this.ToastForm_VisibleChanged);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ToastForm_FormClosed);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Timer lifeTimer;
        private NotifyFrameControl notifyFrameControl;
    }
}
