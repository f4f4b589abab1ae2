using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Leaf.WPFControls.Protocol;

namespace Leaf.WPFControls
{
    /// <summary>
    /// One device shown in DevicesView. Id is the marker the view finds it by; Name, Text and Image
    /// are shown, and the four actions each have an image and a text.
    /// </summary>
    public class DeviceViewItem : IDataViewItem
    {
        public DeviceViewItem(string id, string name, string text, BitmapSource image)
        {
            Id = id;
            Name = name;
            Text = text;
            Image = image;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Text { get; private set; }
        public BitmapSource Image { get; private set; }

        public string DevIP { get; set; }
        public string DevId { get; set; }
        /// <summary>False lists the device as offline, with its actions disabled.</summary>
        public bool IsEnabled { get; set; }

        public BitmapSource BrowseImage { get; set; }
        public string BrowseText { get; set; }
        public BitmapSource ReadyDropImage { get; set; }
        public string ReadyDropText { get; set; }
        public BitmapSource SettingsImage { get; set; }
        public string SettingsText { get; set; }
        public BitmapSource CopyImage { get; set; }
        public string CopyText { get; set; }
    }

    public class DeviceViewItems : List<DeviceViewItem>
    {
    }
}
