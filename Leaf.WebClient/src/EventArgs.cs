using System;
using System.Windows.Forms;
using RallaLix.Model.utils;

namespace Leaf.WebClient
{
    public delegate void ClosingEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Tray text, or a balloon (type, title, text and the context handed back on click).
    /// </summary>
    public class StatusChangeEventArgs : EventArgs
    {
        public String Text { get; private set; }
        public ToolTipIcon Type { get; private set; }
        public String Title { get; private set; }
        public String Context { get; private set; }

        public StatusChangeEventArgs(String text)
        {
            Text = text;
        }

        public StatusChangeEventArgs(Int32 type, String title, String text, String context)
            : this(text)
        {
            Type = (ToolTipIcon)type;
            Title = title;
            Context = context;
        }
    }

    public class StatusIconChangeEventArgs : EventArgs
    {
        public String StIcon { get; private set; }

        public StatusIconChangeEventArgs(String stIcon)
        {
            StIcon = stIcon;
        }
    }

    public class VisibleChangeEventArgs : EventArgs
    {
        public bool IsVisible { get; private set; }

        public VisibleChangeEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }

    public class SizeEventArgs : EventArgs
    {
        public Int32 Width { get; private set; }
        public Int32 Height { get; private set; }

        public SizeEventArgs(Int32 width, Int32 height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// The handler replaces SelectedFolder with the folder the user picked.
    /// </summary>
    public class OpenSpecialFolderEventArgs : EventArgs
    {
        public CSIDL RootFolder { get; private set; }
        public String SelectedFolder { get; set; }

        public OpenSpecialFolderEventArgs(CSIDL rootFolder, String selectedFolder)
        {
            RootFolder = rootFolder;
            SelectedFolder = selectedFolder;
        }
    }
}
