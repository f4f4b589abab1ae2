/*
 * Holds three Locker instances, one each for P2P, login and logout work, created together in the
 * constructor and exposed read-only so all callers share the same objects.
 */
using RallaLix.Model.utils;

namespace RallaLix
{
    public class LockManager
    {
        private Locker p2pLocker;
        private Locker loginLocker;
        private Locker logoutLocker;


        public LockManager()
        {
            this.p2pLocker = new Locker();
            this.loginLocker = new Locker();
            this.logoutLocker = new Locker();
        }

        public Locker P2PLocker
        {
            get { return p2pLocker; }
        }

        public Locker LoginLocker
        {
            get { return loginLocker; }
        }

        public Locker LogOutLocker {
            get { return logoutLocker; }
        }

   


    }
}
