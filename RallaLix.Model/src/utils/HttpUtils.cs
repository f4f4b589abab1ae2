using System.Net;

namespace RallaLix.Model.utils
{
    public static class HttpUtils
    {
        /// <summary>
        /// True when the server at url answers through proxy (null: the system's), whatever its
        /// status code.
        /// </summary>
        public static bool VerifyConnection(string url, IWebProxy proxy)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (proxy != null)
                request.Proxy = proxy;
            request.Timeout = 10000;
            try
            {
                request.GetResponse().Close();
                return true;
            }
            catch (WebException e)
            {
                Configuration.ToConsole("HttpUtils.VerifyConnection {0}: {1}", url, e.Message);
                if (e.Response != null)
                {
                    e.Response.Close();
                    return true;
                }
                return false;
            }
        }
    }
}
