using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using RallaLix.Model.utils;

namespace Leaf.WebClient
{
    /// <summary>
    /// Local HTTP server the page talks to (http://localhost:{HttpPort}/). It serves the files
    /// beside the program and keeps the aliases given to the peers' drop folders.
    /// </summary>
    public class RmHttpClient
    {
        private static RmHttpClient instance = new RmHttpClient();
        private HttpListener listener;
        private String root = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
        private Dictionary<String, String> aliases = new Dictionary<String, String>();

        public static RmHttpClient Instance
        {
            get { return instance; }
        }

        public String HttpPort { get; private set; }

        /// <summary>
        /// Listens on the first vacant port from DEF_PORT; false when it cannot listen.
        /// </summary>
        public bool Start()
        {
            int port = Win32API.GetNextVacantPort((int)RallaLix.Model.Properties.Settings.Default.DEF_PORT, RallaLix.Model.Properties.Settings.Default.ATTEMPT_COUNT);
            listener = new HttpListener();
            listener.Prefixes.Add(String.Format("http://localhost:{0}/", port));
            try
            {
                listener.Start();
            }
            catch (Exception e)
            {
                Configuration.ToConsole("RmHttpClient.Start, Exception: {0}", e.Message);
                return false;
            }
            HttpPort = port.ToString();
            listener.BeginGetContext(OnRequest, listener);
            return true;
        }

        public void Stop()
        {
            if (listener != null && listener.IsListening)
            {
                listener.Close();
            }
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListener lsn = (HttpListener)ar.AsyncState;
            if (!lsn.IsListening)
            {
                return;
            }
            HttpListenerContext ctx = lsn.EndGetContext(ar);
            lsn.BeginGetContext(OnRequest, lsn);

            String path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
            using (HttpListenerResponse response = ctx.Response)
            {
                if (!path.StartsWith(root) || !File.Exists(path))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }
                byte[] data = File.ReadAllBytes(path);
                response.ContentType = System.Web.MimeMapping.GetMimeMapping(path);
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
        }

        public String GetPeerAlias(String peerId)
        {
            lock (aliases)
            {
                String alias;
                return aliases.TryGetValue(peerId, out alias) ? alias : null;
            }
        }

        public void SetPeerAlias(String peerId, String alias)
        {
            lock (aliases)
            {
                aliases[peerId] = alias;
            }
        }
    }
}
