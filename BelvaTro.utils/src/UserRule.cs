using RallaLix.Model;

namespace BelvaTro.utils
{
    /// <summary>
    /// One rule of a user: Param is the network id, Param2 the direction it was opened in and
    /// Param3 the share.
    /// </summary>
    public class UserRule
    {
        private string userId;
        private object param;
        private object param2;
        private object param3;

        public UserRule(string userId, string netId, bool InDirection, IShareBase share)
        {
            this.userId = userId;
            this.param = netId;
            this.param2 = InDirection;
            this.param3 = share;
        }

        public string UserId
        {
            get { return userId; }
        }

        public object Param
        {
            get { return param; }
        }

        public object Param2
        {
            get { return param2; }
        }

        public object Param3
        {
            get { return param3; }
        }
    }
}
