/*
 * Wraps a DevicesForm and a MouseDoubleClickManager behind one tray-facing object. Marker-keyed
 * add and remove calls, progress display and all five click events are forwarded straight to the
 * devices window. The click manager lives in the owner's component container, and its Click shows
 * the window unless the DoubleClick flag is set. Dispose releases both objects.
 */
namespace Leaf.Controls
{
  using System;
  using Leaf.Controls.Utils;
  using Leaf.WPFControls;
  using Leaf.WPFControls.Utils;

  public class SystemTrayNotificationManager : IDisposable
  {
    protected DevicesForm deviceswindow;
    protected MouseDoubleClickManager dcManager;
    protected bool enableNotification = true;
    
    public SystemTrayNotificationManager(System.Windows.Forms.Form oWner) {
      this.deviceswindow = new DevicesForm();
      // The owner must implement IComponents, or this cast throws InvalidCastException. The
      // container it provides hosts the click manager built in Initialize.
      this.Initialize(((IComponents)oWner).Components);
    }

    public SystemTrayNotificationManager(System.Windows.Forms.Form oWner, int lifetime) {
      this.deviceswindow = new DevicesForm();
      this.Initialize(((IComponents)oWner).Components);
    }

    public void Show() {
      // Only clears the DoubleClick flag; the window itself appears on the next Click from the
      // manager.
      this.DoubleClick = false;
    }

    public void AddNotification(String marker, RallaLix.Model.utils.NotifyCtxItemArgs notification) {

      // An empty marker is ignored without error, and so is the same case in RemoveNotification.
      if (!RallaLix.Model.utils.StringUtils.IsEmpty(marker)) {
        this.deviceswindow.AddDevice(marker, notification);
      }

    }

    public void RemoveNotification(String marker) {

      if (!RallaLix.Model.utils.StringUtils.IsEmpty(marker)) {
        this.deviceswindow.RemoveDevice(marker);
      }

    }

    public void ClearNotifications() {
      this.deviceswindow.RemoveALLDevices();
    }

    public void Close() {
      this.deviceswindow.Hide();
    }

    #region NotifyIconDYWrapper eventing

    /// <summary>
    /// Releases the devices window and the click manager.
    /// </summary>
    public void Dispose() {

      this.deviceswindow.Dispose();
      this.dcManager.Dispose();

    }
    #endregion

    #region eventos TrayWindow

    /// <summary>
    /// The add and remove accessors forward to the devices window, so handlers are stored there
    /// rather than in this class.
    /// </summary>
    public event Leaf.WPFControls.Utils.DalvaViaEventHandler<Leaf.WPFControls.DeviceViewItem> CopyIPClick {
      add { this.deviceswindow.CopyIPClick += value; }
      remove { this.deviceswindow.CopyIPClick -= value; }
    }

    public event Leaf.WPFControls.Utils.DalvaViaEventHandler<Leaf.WPFControls.DeviceViewItem> BrowseClick {
      add { this.deviceswindow.BrowseClick += value; }
      remove { this.deviceswindow.BrowseClick -= value; }
    }

    public event Leaf.WPFControls.Utils.DalvaViaEventHandler<Leaf.WPFControls.DeviceViewItem> ReadyDROPClick {
      add { this.deviceswindow.ReadyDROPClick += value; }
      remove { this.deviceswindow.ReadyDROPClick -= value; }
    }

    public event Leaf.WPFControls.Utils.DalvaViaEventHandler<Leaf.WPFControls.DeviceViewItem> WebAdminClick {
      add { this.deviceswindow.WebAdminClick += value; }
      remove { this.deviceswindow.WebAdminClick -= value; }
    }

    public event DalvaViaEventHandler<DeviceViewItems> ReconnectClick {
      add { this.deviceswindow.ReconnectClick += value; }
      remove { this.deviceswindow.ReconnectClick -= value; }
    }

    #endregion

    #region properties

    public bool DoubleClick {
      get {
        return dcManager.DoubleClick;
      }
      set {
        dcManager.DoubleClick = value;
      }
    }

    public bool EnableNotification {
      get {
        return this.enableNotification;
      }
      set {
        this.enableNotification = value;
      }
    }

    #endregion

    #region methods

    public void Initialize(System.ComponentModel.IContainer container) {

      this.dcManager = new MouseDoubleClickManager(container);

      this.dcManager.Click += new EventHandler(this.dcManager_Click);
    }
    #endregion

    /// <summary>
    /// Muestra la ventana de notificacion de dispositivos.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dcManager_Click(object sender, EventArgs e) {

      // IsDisposed is checked because Show on a disposed form throws ObjectDisposedException.
      if (!this.deviceswindow.IsDisposed && !this.DoubleClick) {
        this.deviceswindow.Show();
      }
    }

    public void ShowProgress(bool show) {
      deviceswindow.ShowProgress(show);
    }
  }
}
