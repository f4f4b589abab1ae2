// Stand-in for Mono's Basic authentication module, put in its place by the program's .config. When
// a request that carries its own Authorization header goes through a proxy with credentials, Mono's
// module pre-authenticates and drops that header; this one answers the proxy's challenge only, as
// .NET Framework does on a first request, so both headers are sent. Compiled in when not on Windows.
using System.Text;

namespace System.Net
{
    class BasicClient : IAuthenticationModule
    {
        public Authorization Authenticate(string challenge, WebRequest request, ICredentials credentials)
        {
            NetworkCredential credential = credentials.GetCredential(request.RequestUri, "Basic");
            if (!challenge.TrimStart().StartsWith("Basic", StringComparison.OrdinalIgnoreCase) || credential == null)
            {
                return null;
            }
            return new Authorization("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password)));
        }

        public Authorization PreAuthenticate(WebRequest request, ICredentials credentials)
        {
            return null;
        }

        public bool CanPreAuthenticate
        {
            get { return false; }
        }

        public string AuthenticationType
        {
            get { return "Basic"; }
        }
    }
}
