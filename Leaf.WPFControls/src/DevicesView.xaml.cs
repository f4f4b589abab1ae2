using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Leaf.WPFControls.Protocol;
using Leaf.WPFControls.Utils;

namespace Leaf.WPFControls
{
    /// <summary>
    /// Lists the devices in two groups, online (IsEnabled) and offline, each under its heading. Every
    /// device has four action buttons; the reconnect button reports the offline devices.
    /// </summary>
    public partial class DevicesView : UserControl
    {
        #region Events

        public event DalvaViaEventHandler<DeviceViewItem> CopyIPClick;
        public event DalvaViaEventHandler<DeviceViewItem> BrowseClick;
        public event DalvaViaEventHandler<DeviceViewItem> ReadyDROPClick;
        public event DalvaViaEventHandler<DeviceViewItem> WebAdminClick;
        public event DalvaViaEventHandler<DeviceViewItems> ReconnectClick;
        #endregion

        private ObservableCollection<DeviceViewItem> onlineItems = new ObservableCollection<DeviceViewItem>();
        private ObservableCollection<DeviceViewItem> offlineItems = new ObservableCollection<DeviceViewItem>();

        #region Constructors

        public DevicesView()
        {
            InitializeComponent();
            onlineList.ItemsSource = onlineItems;
            offlineList.ItemsSource = offlineItems;
        }

        #endregion

        #region External implementation

        /// <summary>Heading above both groups.</summary>
        public string AllDevices
        {
            get { return allDevicesText.Text; }
            set { allDevicesText.Dispatcher.Invoke(new Action(() => { allDevicesText.Text = value; })); }
        }

        /// <summary>Label of the reconnect button.</summary>
        public string ConnectDevices
        {
            get { return btnReconnect.Content.ToString(); }
            set { btnReconnect.Dispatcher.Invoke(new Action(() => { btnReconnect.Content = value; })); }
        }

        /// <summary>Sets the headings of the online and offline groups.</summary>
        public void Initialize(string online, string offline)
        {
            Dispatcher.Invoke(new Action(
                () =>
                {
                    onlineText.Text = online;
                    offlineText.Text = offline;
                }));
        }

        /// <summary>
        /// Replaces the device with the same Id, or adds it, in the group its IsEnabled picks.
        /// Returns true when the device was new.
        /// </summary>
        public bool UpdateDevice(DeviceViewItem item)
        {
            bool isNew = false;

            Dispatcher.Invoke(new Action(
                () =>
                {
                    isNew = !Remove(item.Id);
                    (item.IsEnabled ? onlineItems : offlineItems).Add(item);
                }));

            return isNew;
        }

        public bool RemoveDevice(string marker)
        {
            bool removed = false;
            Dispatcher.Invoke(new Action(() => { removed = Remove(marker); }));
            return removed;
        }

        /// <summary>Returns true when there was any device to remove.</summary>
        public bool RemoveALLDevices()
        {
            bool removed = false;

            Dispatcher.Invoke(new Action(
                () =>
                {
                    removed = onlineItems.Count + offlineItems.Count > 0;
                    onlineItems.Clear();
                    offlineItems.Clear();
                }));

            return removed;
        }

        /// <summary>Null when no device has this marker.</summary>
        public IDataViewItem GetDevice(string marker)
        {
            IDataViewItem found = null;
            Dispatcher.Invoke(new Action(() => { found = Find(marker); }));
            return found;
        }

        public void ShowProgress(bool show)
        {
            progressBar.Dispatcher.Invoke(new Action(
                () =>
                {
                    progressBar.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                }));
        }

        #endregion

        #region private methods

        private DeviceViewItem Find(string marker)
        {
            return onlineItems.Concat(offlineItems).FirstOrDefault(item => item.Id == marker);
        }

        private bool Remove(string marker)
        {
            DeviceViewItem item = Find(marker);
            return item != null && (onlineItems.Remove(item) || offlineItems.Remove(item));
        }

        /// <summary>
        /// The clicked button's DataContext is the device its template shows.
        /// </summary>
        private void Raise(DalvaViaEventHandler<DeviceViewItem> handler, object sender)
        {
            if (handler != null)
            {
                handler(this, (DeviceViewItem)((FrameworkElement)sender).DataContext);
            }
        }

        #endregion

        #region Control Event Handlers

        void BrowseClicked(object sender, RoutedEventArgs e)
        {
            Raise(BrowseClick, sender);
        }

        void ReadyDropClicked(object sender, RoutedEventArgs e)
        {
            Raise(ReadyDROPClick, sender);
        }

        void SettingsClicked(object sender, RoutedEventArgs e)
        {
            Raise(WebAdminClick, sender);
        }

        void CopyClicked(object sender, RoutedEventArgs e)
        {
            Raise(CopyIPClick, sender);
        }

        /// <summary>
        /// Hands on a copy of the offline group, so handlers may update the view while they walk it.
        /// </summary>
        void ReconnectClicked(object sender, RoutedEventArgs e)
        {
            if (ReconnectClick != null)
            {
                DeviceViewItems items = new DeviceViewItems();
                items.AddRange(offlineItems);
                ReconnectClick(this, items);
            }
        }
        #endregion
    }
}
