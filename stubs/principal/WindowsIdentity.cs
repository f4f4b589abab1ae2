// Stand-in for the current user's identity as PelnoRex's RallaLixService reads it: Mono cannot
// translate the current user's SID into an account name (NotImplementedException). Here the
// current user is the Unix user the process runs as, and its account is that user's name.
// Compiled into PelnoRex when not on Windows.
namespace System.Security.Principal
{
    class WindowsIdentity
    {
        private SecurityIdentifier user = new SecurityIdentifier(Environment.UserName);

        public static WindowsIdentity GetCurrent()
        {
            return new WindowsIdentity();
        }

        public SecurityIdentifier User
        {
            get { return user; }
        }
    }

    class SecurityIdentifier
    {
        private string account;

        public SecurityIdentifier(string account)
        {
            this.account = account;
        }

        public IdentityReference Translate(Type targetType)
        {
            return new NTAccount(account);
        }
    }
}
