using System;
using System.IO;
using System.Net;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Downloads through the given proxy (null: the system's).
    /// </summary>
    public class Downloader : IDisposable
    {
        protected WebClient client = new WebClient();

        public Downloader(IWebProxy proxy)
        {
            if (proxy != null)
            {
                client.Proxy = proxy;
            }
        }

        /// <summary>
        /// Without a path, returns the downloaded text. With one, saves the file there (an existing
        /// file only when force is set) and returns the path. userState is what Start reports back
        /// on completion; isAsync is false here.
        /// </summary>
        public string StartSync(string url, string path, string userState, bool isAsync, bool force)
        {
            if (path == null)
            {
                return client.DownloadString(url);
            }
            if (force || !File.Exists(path))
            {
                client.DownloadFile(url, path);
            }
            return path;
        }

        public virtual void Dispose()
        {
            client.Dispose();
        }
    }
}
