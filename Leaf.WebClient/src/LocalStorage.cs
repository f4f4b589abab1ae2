using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using RallaLix.Model.utils;

namespace Leaf.WebClient
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILocalStorage
    {
        String getItem(String key);
        void setItem(String key, String value);
        void removeItem(String key);
    }

    /// <summary>
    /// The page's localStorage, kept in a file of the user's application data: one escaped
    /// key=value per line.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class LocalStorage : ILocalStorage
    {
        private const String fileName = "localstorage.dat";
        private static LocalStorage instance;
        private Dictionary<String, String> items = new Dictionary<String, String>();
        private String path;

        public static LocalStorage Instance()
        {
            if (instance == null)
            {
                instance = new LocalStorage(Path.Combine(Configuration.Instance.ApplicationData, fileName));
            }
            return instance;
        }

        private LocalStorage(String path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                foreach (String line in File.ReadAllLines(path))
                {
                    String[] pair = line.Split('=');
                    items[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair[1]);
                }
            }
        }

        public String getItem(String key)
        {
            String value;
            return items.TryGetValue(key, out value) ? value : null;
        }

        public void setItem(String key, String value)
        {
            items[key] = value;
            Save();
        }

        public void removeItem(String key)
        {
            items.Remove(key);
            Save();
        }

        private void Save()
        {
            List<String> lines = new List<String>();
            foreach (KeyValuePair<String, String> item in items)
            {
                lines.Add(Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value));
            }
            File.WriteAllLines(path, lines.ToArray());
        }
    }
}
