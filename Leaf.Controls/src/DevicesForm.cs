/*
 * Hosts a WPF DevicesView inside a WinForms window through an ElementHost. AddDevice builds a
 * DeviceViewItem from a notification's context plus resource images and strings, then hands it to
 * the view. The remove, get and progress methods and every public event forward straight to the
 * view. A user close or Escape hides the window instead of closing it, so the same instance and
 * its device list persist between showings.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using RallaLix.Model.utils.UI;
using RallaLix.Model.utils;
using RallaLix.Model.Properties;

using NorvaLor;
using Leaf.Controls;
using Leaf.Controls.Drawing;
using Leaf.WPFControls;
using Leaf.WPFControls.Protocol;
using Leaf.WPFControls.Utils;

namespace Leaf.Controls
{
    /// <summary>
    /// Summary description for DevicesForm.
    /// </summary>
    public class DevicesForm : System.Windows.Forms.Form
    {
        #region Members
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Docked to fill the form; its child is devicesView, which does the actual rendering.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost elementHost;
        private DevicesView devicesView;

        #endregion

        #region Constructor
        public DevicesForm()
        {
            // AfterInitializeComponent needs devicesView, which is created in InitializeComponent.
            InitializeComponent();
            this.AfterInitializeComponent();
        }
        #endregion

        #region Destructor
        /// <summary>
        /// The finalizer passes false, so managed members are not touched on the finalizer thread.
        /// </summary>
        ~DevicesForm()
        {
            this.Dispose(false);
        }
        #endregion

        #region Routines
        private void AfterInitializeComponent()
        {
            elementHost.BackColor = System.Drawing.Color.White;
            this.Icon = (Icon)Tools.GetIconNewSize(NorvaLor.Resources.logged, RallaLix.Model.Properties.Settings.Default.LOGGEDIN_ICON_16);
            this.Text = Resources.DEFAULT_CAPTION;
            devicesView.AllDevices = Resources.YOUR_DEVICES;
            devicesView.Initialize(Resources.ONLINE_DEVICES, Resources.OFFLINE_DEVICES);
            devicesView.ConnectDevices = Resources.RECONNECT_DEVICES;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// A user close is cancelled and the form is hidden instead, so the instance and its device
        /// list survive. Cancel is set before base.OnClosing, so Closing subscribers see it already
        /// cancelled.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Forms.FormClosingEventArgs closingArgs = e as System.Windows.Forms.FormClosingEventArgs;
            // Hiding also applies when the arguments are not FormClosingEventArgs; other reasons
            // such as ApplicationExitCall or WindowsShutDown let the close go ahead.
            bool hideOnly = closingArgs == null || closingArgs.CloseReason == System.Windows.Forms.CloseReason.UserClosing;
            if (hideOnly)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);

            if (hideOnly)
            {
                // The form is hidden after base.OnClosing so Closing subscribers run first.
                this.Hide();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Escape hides rather than closes, matching the user-close behaviour; it works because
            // KeyPreview is set to true.
            if (e.KeyChar == (char)Keys.Escape)
            {
                this.Hide();
            }
        }

        #endregion

        #region Public Routines
        public bool AddDevice(string marker, NotifyCtxItemArgs notification)
        {
            // Every call converts fresh WPF bitmaps from the resources for the new item.
            BitmapSource bitmap = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(NorvaLor.Resources.device128flat);

            DeviceViewItem deviceViewItem = new DeviceViewItem(marker, notification.ShortNotification,
                notification.Notification, bitmap);

            deviceViewItem.DevIP = notification.Context.ip;
            deviceViewItem.DevId = notification.Context.userId;
            // Offline devices are added but disabled.
            deviceViewItem.IsEnabled = notification.Context.IsOnline;

            deviceViewItem.BrowseImage = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Open_Folder);

            deviceViewItem.BrowseText = Resources.BROWSE;

            deviceViewItem.ReadyDropImage = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.ReadyDrop);
            deviceViewItem.ReadyDropText = Resources.READYDROP_SHORTCUT;

            deviceViewItem.SettingsImage = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.WebAdmin);

            deviceViewItem.SettingsText = Resources.SETTINGS;

            deviceViewItem.CopyImage = Leaf.WPFControls.Utils.Utils.ToWpfBitmap(Resources.Copy);
            deviceViewItem.CopyText = Resources.COPY_IP;

            // The result is whatever the view reports for this item; marker is the key that
            // RemoveDevice and GetDevice use.
            return devicesView.UpdateDevice(deviceViewItem);
        }

        public bool RemoveDevice(string marker)
        {
            return devicesView.RemoveDevice(marker);
        }

        public bool RemoveALLDevices()
        {
            return devicesView.RemoveALLDevices();
        }

        public IDataViewItem GetDevice(string marker)
        {
            return devicesView.GetDevice(marker);
        }

        public void ShowProgress(bool show)
        {
            devicesView.ShowProgress(show);
        }

        public event Leaf.WPFControls.Utils.DalvaViaEventHandler<DeviceViewItem> CopyIPClick
        {
            // Handlers are stored on the view itself, so detaching them must go through this same
            // event.
            add { devicesView.CopyIPClick += value; }
            remove { devicesView.CopyIPClick -= value; }
        }

        public event Leaf.WPFControls.Utils.DalvaViaEventHandler<DeviceViewItem> BrowseClick
        {
            add { devicesView.BrowseClick += value; }
            remove { devicesView.BrowseClick -= value; }
        }

        public event Leaf.WPFControls.Utils.DalvaViaEventHandler<DeviceViewItem> ReadyDROPClick
        {
            add { devicesView.ReadyDROPClick += value; }
            remove { devicesView.ReadyDROPClick -= value; }
        }

        public event Leaf.WPFControls.Utils.DalvaViaEventHandler<DeviceViewItem> WebAdminClick
        {
            add { devicesView.WebAdminClick += value; }
            remove { devicesView.WebAdminClick -= value; }
        }

        /// <summary>
        /// Unlike the per-device events, this one carries a DeviceViewItems collection.
        /// </summary>
        public event Leaf.WPFControls.Utils.DalvaViaEventHandler<DeviceViewItems> ReconnectClick
        {
            add { devicesView.ReconnectClick += value; }
            remove { devicesView.ReconnectClick -= value; }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the base call handles the controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.devicesView = new Leaf.WPFControls.DevicesView();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(484, 538);
            this.elementHost.TabIndex = 0;
            this.elementHost.Child = this.devicesView;
            // 
            // DevicesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(484, 538);
            this.Controls.Add(this.elementHost);
            this.DoubleBuffered = true;
            this.KeyPreview = true;
            this.Name = "DevicesForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
        #endregion

    }
}
