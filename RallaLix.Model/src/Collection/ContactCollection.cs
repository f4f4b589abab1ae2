/*
 * Keeps a list of contacts that callers can change, adding an optional duplicate filter to the
 * owner notifications of ReadOnlyContactCollection. Add and Insert test the flag against the list
 * and then delegate to the base, which updates the list and calls the owner container. Both
 * AddRange overloads send each item through Add. Remove, RemoveAt and Clear go straight to the
 * base, and the indexer setter bypasses both the filter and the callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using RallaLix.Model.Collection;

namespace RallaLix.Model.Collection
{
    [Serializable()]
    public class ContactCollection : ReadOnlyContactCollection
    {
        /// <summary>
        /// When false, an Add or Insert of a contact already in the list by default equality is
        /// dropped with no error and no callback.
        /// </summary>
        private bool _AllowDuplicates = true;

        #region Constructors
        public ContactCollection()
            : base()
        {
            _AllowDuplicates = true;
        }

        public ContactCollection(bool isAllowDuplicates)
            : base()
        {
            _AllowDuplicates = isAllowDuplicates;
        }

        public ContactCollection(ICollectionContainer<IContactBase> owner, string propertyName)
            : base(owner, propertyName)
        {
            _AllowDuplicates = true;
        }

        public ContactCollection(bool isAllowDuplicates, ICollectionContainer<IContactBase> owner, string propertyName)
            : base(owner, propertyName)
        {
            _AllowDuplicates = isAllowDuplicates;
        }
        #endregion Constructors

        #region ICollection implementation

        public void Add(IContactBase obj)
        {
            // The duplicate scan runs only when duplicates are off, so with the default flag a
            // null contact is added without a check.
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1)
            {
                return;
            }
            ((ICollection<IContactBase>)this).Add(obj);

        }

        /// <summary>
        /// Routing through Add means a duplicate inside the source is also skipped; for example,
        /// with the flag off, adding [A, B, A] to an empty collection leaves Count at 2.
        /// </summary>
        public void AddRange(ICollection<IContactBase> collection)
        {
            IEnumerator<IContactBase> list = collection.GetEnumerator();
            while (list.MoveNext())
            {
                Add(list.Current);
            }
        }
        public void AddRange(IContactBase[] obj)
        {
            for (int i = 0; i < obj.Length; i++)
            {
                Add(obj[i]);
            }
        }

        public void Insert(int index, IContactBase obj)
        {
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1)
            {
                return;
            }
            // The base reads the old occupant, inserts, and then calls the owner; inserting at
            // Count appends.
            base.Insert(index, obj);
        }

        public void Clear()
        {
            ((ICollection<IContactBase>)this).Clear();
        }

        public void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        public bool Remove(IContactBase obj)
        {
            return ((ICollection<IContactBase>)this).Remove(obj);
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        #endregion ICollection implementation

        #region Property

        public new IContactBase this[int index]
        {
            get
            {
                return GetItem(index);
            }
            set
            {
                // Replaces the slot directly, skipping the duplicate check and the owner callback.
                _Items[index] = value;
            }
        }

        #endregion Property

    }
}
