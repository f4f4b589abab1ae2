using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Downloads through the given proxy (null: the system's); Start reports through the events.
    /// </summary>
    public class Downloader : IDisposable
    {
        public class CompletedEventArgs : EventArgs
        {
            public CompletedEventArgs(string userState) { UserState = userState; }

            public string UserState { get; private set; }
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress) { Progress = progress; }

            /// <summary>
            /// Percent done.
            /// </summary>
            public int Progress { get; private set; }
        }

        public event EventHandler<CompletedEventArgs> Complete;
        public event EventHandler Cancelled;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        private WebClient client = new WebClient();

        public Downloader(IWebProxy proxy)
        {
            if (proxy != null)
            {
                client.Proxy = proxy;
            }
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
        }

        /// <summary>
        /// Saves url to path as StartSync does and raises Complete with userState. With isAsync
        /// the download runs in the background; a failed or cancelled one raises Cancelled.
        /// </summary>
        public void Start(string url, string path, string userState, bool isAsync, bool force)
        {
            if (isAsync && (force || !File.Exists(path)))
            {
                client.DownloadFileAsync(new Uri(url), path, userState);
                return;
            }
            StartSync(url, path, userState, false, force);
            client_DownloadFileCompleted(this, new AsyncCompletedEventArgs(null, false, userState));
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, new ProgressChangedEventArgs(e.ProgressPercentage));
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);
            }
            else if (Complete != null)
            {
                Complete(this, new CompletedEventArgs((string)e.UserState));
            }
        }

        /// <summary>
        /// Without a path, returns the downloaded text. With one, saves the file there (an existing
        /// file only when force is set) and returns the path.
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
