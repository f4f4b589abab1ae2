using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Leaf.WebClient
{
    /// <summary>
    /// The model's downloader with a background download for the page, reported through the
    /// events.
    /// </summary>
    public class Downloader : RallaLix.Model.utils.Downloader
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

        public Downloader(IWebProxy proxy)
            : base(proxy)
        {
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
    }
}
