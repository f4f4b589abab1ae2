using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using ObdaRa.Utils.Options;

namespace Leaf.WebClient
{
    /// <summary>
    /// Synchronous HTTP request for the page, sent through the proxy of the cloud options, so
    /// the page can reach servers other than its own.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class XMLHttpRequest
    {
        private static XMLHttpRequest instance = new XMLHttpRequest();
        private String method;
        private String url;

        public static XMLHttpRequest Instance()
        {
            return instance;
        }

        public Int32 status { get; private set; }
        public String responseText { get; private set; }

        public void open(String method, String url)
        {
            this.method = method;
            this.url = url;
            status = 0;
            responseText = String.Empty;
        }

        public void send(String body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Proxy = ((RallaLix.Model.utils.Options.BaseOptions)CloudOptions.Instance).ProxyOptions.WebProxy;
            if (!String.IsNullOrEmpty(body))
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = (HttpWebResponse)e.Response;
                if (response == null)
                {
                    throw;
                }
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                status = (Int32)response.StatusCode;
                responseText = reader.ReadToEnd();
            }
        }
    }
}
