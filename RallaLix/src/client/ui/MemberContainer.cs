/*
 * Holds one user paired with one contact, both fixed by the constructor and then exposed
 * read-only.
 */
using IxsaLia = RallaLix.IxsaLia;

namespace client.ui
{
    class MemberContainer
    {
        private IxsaLia.User user;
        /// <summary>
        /// The constructor always overwrites this initializer, storing whatever contact it
        /// receives, null included.
        /// </summary>
        private IxsaLia.Contact contact = null;

        public MemberContainer(IxsaLia.User user, IxsaLia.Contact contact)
        {
            this.user = user;
            this.contact = contact;
        }

        public IxsaLia.User UserInfo
        {
            get
            {
                return this.user;
            }
        }

        public IxsaLia.Contact ContactInfo
        {
            get
            {
                return this.contact;
            }
        }
    }
}
