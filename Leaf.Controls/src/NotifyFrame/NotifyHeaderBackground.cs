/*
 * Paints a linear gradient over the PictureBox's client area on each paint. A color still equal to
 * Color.Empty is filled in lazily on first paint: the start color comes from GetSysColor with
 * COLOR_GRADIENTINACTIVECAPTION and the end color from InactiveCaption. The three properties only
 * store values and do not invalidate, so a change shows on the next repaint.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using RallaLix.Model.utils;

namespace Leaf.Controls.NotifyFrame
{
	/// <summary>
	/// ヘッダー背景を表すクラス
	/// </summary>
	public class NotifyHeaderBackground : PictureBox
	{
		#region Fields (6) 

		protected const int COLOR_GRADIENTINACTIVECAPTION = 28;
		protected LinearGradientMode linearGradientMode;

		protected Color startColor = Color.Empty;
		protected Color endColor = Color.Empty;
		private IContainer components=null;
		#endregion Fields 

		#region Constructors (1) 

		public NotifyHeaderBackground()
		{
			InitializeComponent();
			Initialize();
		}

		#endregion Constructors 

		#region Methods (3) 

		// Protected Methods (3) 

        protected void Initialize()
        {
            this.SuspendLayout();

            // ResizeRedraw matters because the gradient depends on the full client size, so any
            // resize must repaint all of it.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.StandardClick | ControlStyles.UserMouse | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.ResumeLayout(false);
        }

		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint(pe);
			DrawBackground(pe);
		}

        // Public Methods (1) 

        public void DrawBackground(PaintEventArgs pe)
        {
            int rgb;
            if (startColor == Color.Empty)
            {
                rgb = Win32API.GetSysColor(COLOR_GRADIENTINACTIVECAPTION);
                // Red sits in the low byte, green in the next and blue in the third: 0x00332211
                // gives R=0x11, G=0x22, B=0x33.
                startColor = Color.FromArgb(rgb & 0xff, (rgb >> 8) & 0xff, (rgb >> 16) & 0xff);
            }
            if (endColor == Color.Empty)
            {
                endColor = Color.FromKnownColor(KnownColor.InactiveCaption);
            }
            System.Drawing.Rectangle r;
            r = new Rectangle(ClientRectangle.X - 1, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height);
            // A gradient brush cannot be built from an empty rectangle, so a zero-size control
            // paints nothing.
            if (r.Width > 0 && r.Height > 0)
            {
                // The brush spans the client area while only the clip area is filled, so partial
                // repaints continue the same gradient.
                using (LinearGradientBrush brush = new LinearGradientBrush(r, startColor, endColor, linearGradientMode))
                    pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
            }
        }

		#endregion Methods 

		#region Properties (3) 

		public Color StartColor
		{
			get { return startColor; }
			set { startColor = value; }
		}

		public Color EndColor
		{
			get { return endColor; }
			set { endColor = value; }
		}

		public LinearGradientMode LinearGradientMode
		{
			get { return linearGradientMode; }
			set { linearGradientMode = value; }
		}

		#endregion Properties 
		#region Dispose Member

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

		private void InitializeComponent()
		{
			this.components = new Container();
		}
		#endregion
	}
}
