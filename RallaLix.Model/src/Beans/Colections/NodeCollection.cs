/*
 * Keeps a list of nodes that callers can change, with an optional duplicate filter on top of the
 * owner notifications from ReadOnlyBaseCollection<IBaseNode>. Add and Insert check the flag first
 * and then hand off to the base, which changes the list and calls the owner container. AddRange
 * sends every item through Add, so the same filter and callbacks apply to each item. Remove,
 * RemoveAt and Clear pass straight to the base, while the indexer setter writes to the list
 * directly.
 */
using System;
using RallaLix.Model.Collection;
using System.Collections.Generic;

namespace RallaLix.Model.Beans.Colections
{
    [Serializable()]
    public class NodeCollection : ReadOnlyNodeCollection
    {
        /// <summary>
        /// When false, Add and Insert quietly skip an item already found in the list by the list's
        /// default equality; for example, adding node A twice leaves Count at 1.
        /// </summary>
        private bool _AllowDuplicates = true;

        #region Constructors

        public NodeCollection()
            : base()
        {
            _AllowDuplicates = true;
        }

        public NodeCollection(bool isAllowDuplicates)
            : base()
        {
            _AllowDuplicates = isAllowDuplicates;
        }

        public NodeCollection(ICollectionContainer<IBaseNode> owner, string propertyName)
            : base(owner, propertyName)
        {
            _AllowDuplicates = true;
        }

        public NodeCollection(bool isAllowDuplicates, ICollectionContainer<IBaseNode> owner, string propertyName)
            : base(owner, propertyName)
        {
            _AllowDuplicates = isAllowDuplicates;
        }

        #endregion Constructors

        #region ICollection implementation

        public void Add(IBaseNode obj)
        {
            // Because of short-circuiting, the linear IndexOf scan runs only when duplicates are
            // off.
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1) {
                return;
            }
            ((ICollection<IBaseNode>)this).Add(obj);
        }

        public void AddRange(ICollection<IBaseNode> collection)
        {
            // Each item goes through Add rather than the base AddRange, so duplicates are filtered
            // and the owner hears of every item.
            IEnumerator<IBaseNode> list = collection.GetEnumerator();
            while (list.MoveNext()) {
                Add(list.Current);
            }
        }

        public void AddRange(IBaseNode[] obj)
        {
            for (int i = 0; i < obj.Length; i++) {
                Add(obj[i]);
            }
        }

        public void Insert(int index, IBaseNode obj)
        {
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1) {
                return;
            }
            // The base inserts first and then tells the owner, so a filtered-out item produces no
            // callback.
            base.Insert(index, obj);
        }

        public void Clear()
        {
            ((ICollection<IBaseNode>)this).Clear();
        }

        public void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        public bool Remove(IBaseNode obj)
        {
            return ((ICollection<IBaseNode>)this).Remove(obj);
        }

        public override bool IsReadOnly {
            get {
                return false;
            }
        }

        #endregion ICollection implementation

        #region Property

        public new IBaseNode this[int index] {
            get {
                return GetItem(index);
            }
            set {
                // Replaces the slot in place with no duplicate check and no owner callback; an
                // index outside 0..Count-1 throws from the list.
                _Items[index] = value;
            }
        }

        #endregion Property
    }
}
