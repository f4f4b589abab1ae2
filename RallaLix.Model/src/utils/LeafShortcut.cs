using System;
using System.IO;
using System.Reflection;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// A shell shortcut (.lnk) to target, made through the Windows Script Host.
    /// </summary>
    public class LeafShortcut : IDisposable
    {
        /// <summary>
        /// Icon choices of the program's icon file: its first icon, or the flat one for the
        /// Windows 8 start screen.
        /// </summary>
        public enum EnableShortcutType : uint
        {
            Default = 0,
            ShowUWPShortcut = 1
        }

        private string target;
        private string shortcut;
        private string icon;
        private string description;

        /// <summary>
        /// shortcut is the path of the link without its ".lnk".
        /// </summary>
        public LeafShortcut(string target, string shortcut, string icon, string description)
        {
            this.target = target;
            this.shortcut = shortcut;
            this.icon = icon;
            this.description = description;
        }

        public void CreateShortcut(uint iconIndex)
        {
            Type shellType = Type.GetTypeFromProgID("WScript.Shell", true);
            object shell = Activator.CreateInstance(shellType);
            object link = shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { shortcut + ".lnk" });
            Type linkType = link.GetType();
            linkType.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { target });
            linkType.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { Path.GetDirectoryName(target) });
            linkType.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { string.Format("{0},{1}", icon, iconIndex) });
            linkType.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object[] { description });
            linkType.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
        }

        public void Dispose()
        {
        }
    }
}
