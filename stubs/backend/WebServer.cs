// Stand-in for the product's servers (which can't be had here): the one HttpListener and what it
// serves by path (any host part): the main and registration SOAP services, the config service, the
// update version file, the forgot-account form and the admin commands.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Backend
{
    class WebServer
    {
        private const string MainPath = "/peernetwork/services/CalmeTroWebServiceV2";
        private const string RegPath = "/peernetwork/services/CalmeTroRegWebServiceV2";
        private const string ConfigPath = "/peernetwork/services/CalmeTroConfigWebService";
        private const string VersionPath = "/download/remote/win_version.xml";
        private const string ForgotPath = "/public/entry";
        private const string AdminPath = "/admin/";

        private readonly HttpListener listener = new HttpListener();
        private readonly Store store;
        private readonly Services services;
        private readonly SoapContract mainContract = new SoapContract(typeof(RallaLix.VellaVel.CalmeTroWebServiceService));
        private readonly SoapContract regContract = new SoapContract(typeof(RallaLix.IxsaLia.CalmeTroRegWebServiceService));

        public WebServer(Store store, string prefix)
        {
            this.store = store;
            services = new Services(store);
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "http" }.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
                catch (HttpListenerException e)
                {
                    Console.WriteLine("http: " + e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath.TrimEnd('/');
            try
            {
                if (Is(path, MainPath))
                {
                    string user = CheckAuth(req);
                    if (user == null)
                    {
                        Console.WriteLine("http {0} {1}: 401", req.RemoteEndPoint, path);
                        ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"peernetwork\"");
                        Reply(ctx, 401, "text/plain", "authentication required\n");
                        return;
                    }
                    Soap(ctx, mainContract, user);
                }
                else if (Is(path, RegPath))
                {
                    Soap(ctx, regContract, null);
                }
                else if (Is(path, ConfigPath))
                {
                    string host = req.Headers["Host"] ?? req.Url.Authority;
                    string bas = SecurityElement.Escape("http://" + host + "/peernetwork/services/");
                    Reply(ctx, 200, "text/xml", "<config><peerNetworkURL>" + bas + "CalmeTroWebServiceV2</peerNetworkURL>"
                        + "<peerNetworkRegURL>" + bas + "CalmeTroRegWebServiceV2</peerNetworkRegURL></config>");
                }
                else if (Is(path, VersionPath))
                {
                    string[] v = store.GetVersion();
                    if (v == null)
                    {
                        Reply(ctx, 404, "text/plain", "no version file\n");
                        return;
                    }
                    Reply(ctx, 200, "text/xml", "<Version><Available>" + SecurityElement.Escape(v[0]) + "</Available><Required>"
                        + SecurityElement.Escape(v[1]) + "</Required><Upgrade>" + SecurityElement.Escape(v[2]) + "</Upgrade></Version>");
                }
                else if (Is(path, ForgotPath) && req.HttpMethod == "POST")
                {
                    Forgot(ctx);
                }
                else if (path.StartsWith(AdminPath, StringComparison.OrdinalIgnoreCase) && req.HttpMethod == "POST")
                {
                    string[] args = ReadBody(req).Split(new[] { '\n' }, StringSplitOptions.None);
                    if (args.Length == 1 && args[0] == "")
                    {
                        args = new string[0];
                    }
                    try
                    {
                        Reply(ctx, 200, "text/plain", Admin.Run(store, path.Substring(AdminPath.Length), args));
                    }
                    catch (ServiceException e)
                    {
                        Reply(ctx, 400, "text/plain", e.Message + "\n");
                    }
                }
                else
                {
                    Reply(ctx, 404, "text/plain", "not found\n");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("http {0} {1}: {2}", req.RemoteEndPoint, path, e);
                try
                {
                    Reply(ctx, 500, "text/plain", e.Message + "\n");
                }
                catch
                {
                }
            }
        }

        private static bool Is(string path, string servicePath)
        {
            return string.Equals(path, servicePath, StringComparison.OrdinalIgnoreCase);
        }

        // The user name of a known user with the right password (HTTP Basic), null otherwise.
        private string CheckAuth(HttpListenerRequest req)
        {
            string header = req.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int colon = pair.IndexOf(':');
            return colon < 0 ? null : store.Authenticate(pair.Substring(0, colon), pair.Substring(colon + 1));
        }

        private void Soap(HttpListenerContext ctx, SoapContract contract, string user)
        {
            if (ctx.Request.HttpMethod != "POST")
            {
                Reply(ctx, 405, "text/plain", "SOAP service: POST a SOAP 1.1 envelope\n");
                return;
            }
            string method = null;
            object[] args;
            try
            {
                args = contract.ReadRequest(ReadBody(ctx.Request), out method);
            }
            catch (Exception e)
            {
                Console.WriteLine("soap {0}: bad request: {1}", method, e.Message);
                Reply(ctx, 500, "text/xml; charset=utf-8", contract.WriteFault("Client", "bad request: " + e.Message));
                return;
            }
            try
            {
                object result = user != null ? services.CallMain(user, method, args) : services.CallReg(method, args);
                Console.WriteLine("soap {0} {1}: ok", user ?? "-", method);
                Reply(ctx, 200, "text/xml; charset=utf-8", contract.WriteResponse(method, result));
            }
            catch (ServiceException e)
            {
                Console.WriteLine("soap {0} {1}: fault: {2}", user ?? "-", method, e.Message);
                Reply(ctx, 500, "text/xml; charset=utf-8", contract.WriteFault("Server", e.Message));
            }
            catch (Exception e) when (e is InvalidCastException || e is NullReferenceException)
            {
                Console.WriteLine("soap {0} {1}: bad arguments: {2}", user ?? "-", method, e);
                Reply(ctx, 500, "text/xml; charset=utf-8", contract.WriteFault("Client", "bad arguments for " + method));
            }
        }

        // POST request=<url-encoded XML>: a forgotten password (by user name) or user name (by e-mail).
        private void Forgot(HttpListenerContext ctx)
        {
            string xml = null;
            foreach (string pair in ReadBody(ctx.Request).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && UrlDecode(pair.Substring(0, eq)) == "request")
                {
                    xml = UrlDecode(pair.Substring(eq + 1));
                }
            }
            string kind, name = null, email = null;
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(xml ?? "");
                kind = doc.DocumentElement.GetAttribute("method");
                name = doc.SelectSingleNode("/request/body/Name")?.InnerText;
                email = doc.SelectSingleNode("/request/body/Email_Address")?.InnerText;
            }
            catch (XmlException e)
            {
                Reply(ctx, 400, "text/plain", "bad request: " + e.Message + "\n");
                return;
            }
            bool ok;
            if (kind == "recoveruserpassword" && name != null)
            {
                ok = store.Forgot(kind, name.Trim(), null);
            }
            else if (kind == "recoveuserid" && email != null)
            {
                ok = store.Forgot(kind, null, email.Trim());
            }
            else
            {
                Reply(ctx, 400, "text/plain", "bad request: unknown method or no Name / Email_Address\n");
                return;
            }
            Console.WriteLine("forgot {0} {1}: {2}", kind, name ?? email, ok ? "success" : "failure");
            Reply(ctx, 200, "text/xml", "<xs:response xmlns:xs=\"urn:forgot\" status=\"" + (ok ? "success" : "failure") + "\"/>");
        }

        private static string UrlDecode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string ReadBody(HttpListenerRequest req)
        {
            using (var r = new StreamReader(req.InputStream, new UTF8Encoding(false), true))
            {
                return r.ReadToEnd();
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string contentType, string text)
        {
            Reply(ctx, status, contentType, new UTF8Encoding(false).GetBytes(text));
        }

        private static void Reply(HttpListenerContext ctx, int status, string contentType, byte[] body)
        {
            HttpListenerResponse res = ctx.Response;
            res.StatusCode = status;
            res.ContentType = contentType;
            res.ContentLength64 = body.Length;
            res.KeepAlive = false;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }
    }
}
