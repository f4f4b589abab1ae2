/*
 * Fixes ReadOnlyBaseCollection to IBaseNode so node collections share its read view and owner
 * callbacks; it adds no members of its own.
 */
using System;
using RallaLix.Model.Collection;

namespace RallaLix.Model.Beans.Colections
{
    [Serializable()]
    public class ReadOnlyNodeCollection : ReadOnlyBaseCollection<IBaseNode>
    {
        #region Constructors

        public ReadOnlyNodeCollection()
            : base()
        {
        }

        /// <summary>
        /// isAllowDuplicates is not kept here; NodeCollection stores it in its own field.
        /// </summary>
        public ReadOnlyNodeCollection(bool isAllowDuplicates):base()
        {
        }

        public ReadOnlyNodeCollection(ICollectionContainer<IBaseNode> owner, string propertyName)
            : base(owner, propertyName)
        {
        }

        public ReadOnlyNodeCollection(bool isAllowDuplicates, ICollectionContainer<IBaseNode> owner, string propertyName):base(owner, propertyName)
        {
        }

        #endregion Constructors
    }
}
