/*
 * Provides a plain 292 by 266 form that closes on Escape and takes its icon from resources,
 * resized to a size read from settings.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Leaf.Controls.Drawing;


namespace Leaf.Controls.Utils
{
    public class BaseWindow
        : System.Windows.Forms.Form
    {
        
        private System.ComponentModel.Container components;

        public BaseWindow()
		{
			InitializeComponent();
			LoadResources();
		}
		
        /// <summary>
        /// Disposing with false skips the container and leaves only the base form's own cleanup.
        /// </summary>
        ~BaseWindow()
		{
			Dispose(false);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // 27 is the Escape character. KeyPreview, set in InitializeComponent, lets the window
            // see it before the focused control does.
            if (e.KeyChar == 27)//--- esc
                Close();
        }

        /// <summary>
        /// Sets only size, scaling and key preview; the resource manager created here is not read
        /// afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseWindow));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.KeyPreview = true;
            this.Name = "BaseWindow";

        }

        private void LoadResources()
        {
            this.Icon = Tools.GetIconNewSize(NorvaLor.Resources.logged, RallaLix.Model.Properties.Settings.Default.LOGGEDIN_ICON_16);
        }
    }
}
