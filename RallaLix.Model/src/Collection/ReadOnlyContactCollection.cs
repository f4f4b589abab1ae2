/*
 * Fixes ReadOnlyBaseCollection to IContactBase and adds lookups by user ID and by IP. Each lookup
 * walks the items in list order and stops at the first match.
 */
using System;
using RallaLix.Model.Collection;

namespace RallaLix.Model.Collection
{
    [Serializable()]
    public class ReadOnlyContactCollection : ReadOnlyBaseCollection<IContactBase>
    {
        #region Constructors

        public ReadOnlyContactCollection():base()
        {
        }
        /// <summary>
        /// isAllowDuplicates is not kept here; ContactCollection stores it in its own field.
        /// </summary>
        public ReadOnlyContactCollection(bool isAllowDuplicates):base()
        {
        }
        public ReadOnlyContactCollection(ICollectionContainer<IContactBase> owner, string propertyName):base(owner, propertyName)
        {
        }
        public ReadOnlyContactCollection(bool isAllowDuplicates, ICollectionContainer<IContactBase> owner, string propertyName):base(owner, propertyName)
        {
        }
        #endregion Constructors
        /// <summary>
        /// Returns the position of the first contact whose UserID equals username, or -1. The count
        /// follows list order, so the result can be passed to the indexer or RemoveAt.
        /// </summary>
        public int IndexOf(string username)
        {
            int i=0;
            foreach (IContactBase contact in this)
            {
                if (contact.UserID == username)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Returns the first match or null; a null entry in the list makes the loop throw when it
        /// reads UserID.
        /// </summary>
        public IContactBase GetObjectById(string userId)
        {
            foreach (IContactBase member in this)
            {
                if (member.UserID == userId)
                {
                    return member;
                }
            }
            return null;
        }

        /// <summary>
        /// When several contacts share an IP, only the first in list order is returned.
        /// </summary>
        public IContactBase GetObjectByIP(string ip)
        {
            foreach (IContactBase member in this)
            {
                if (member.IP == ip)
                {
                    return member;
                }
            }
            return null;
        }
    }
}
