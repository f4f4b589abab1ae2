/*
 * Provides a list-backed collection that reports each change to an optional owner through
 * ICollectionContainer, tagging every report with the property name it was built with. Its public
 * surface only reads; the mutators are explicit ICollection members or protected, so subclasses
 * choose which ones to expose. Add calls the owner before the item enters the list, while Insert,
 * RemoveAt and Remove call it after the list changes, and Clear passes a null element. GetItem is
 * the single indexed read path.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RallaLix.Model.Collection
{
    [Serializable()]
    public class ReadOnlyBaseCollection<T> : ICollection<T>, IEnumerable<T>, IEnumerable, IDisposable
    {
        /// <summary>
        /// Stays null when no owner is given, and every callback site checks it, so an ownerless
        /// collection acts as a plain list.
        /// </summary>
        private ICollectionContainer<T> collcontainer_;
        protected List<T> _Items = new List<T>(0);
        /// <summary>
        /// Sent back on every callback so one owner can tell apart several collection properties.
        /// </summary>
        private string propertyName_ = string.Empty;

        #region Constuctors

        public ReadOnlyBaseCollection()
        {
        }

        public ReadOnlyBaseCollection(ICollectionContainer<T> collcontainer, string propertyName)
        {
            if (collcontainer != null) {
                collcontainer_ = collcontainer;
            }
            propertyName_ = propertyName;
        }

        #endregion Constuctors
        #region ICollection implementation

        void ICollection<T>.Add(T obj)
        {
            if (collcontainer_ != null) {
                ElementAdded<T> ea = new ElementAdded<T>();
                ea.ChangedObject = obj;
                // The owner is called before the item is in the list, so inside Added the
                // collection does not yet contain it; if Added throws, the item is never added.
                collcontainer_.Added(propertyName_, ea);
            }
            _Items.Add(obj);
        }

        protected virtual void AddRange(ICollection<T> collection)
        {
            IEnumerator<T> list = collection.GetEnumerator();
            while (list.MoveNext()) {
                // Items go in without duplicate checks or owner callbacks.
                _Items.Add(list.Current);
            }
        }

        protected virtual void Insert(int index, T obj)
        {
            // Reading this[index] first only when index points at an existing item; inserting at
            // Count appends, as List.Insert does.
            T oldObj = index < _Items.Count ? this[index] : default(T);
            _Items.Insert(index, obj);
            if (collcontainer_ != null) {
                // OldElement is the item that held this index before the insert; it now sits at
                // index + 1. When appending there is none and OldElement is the default value.
                ElementInserted<T> ea = new ElementInserted<T>();
                ea.ChangedObject = obj;
                ea.OldElement = oldObj;
                ea.Index = index;
                collcontainer_.Inserted(propertyName_, ea);
            }
        }

        void ICollection<T>.Clear()
        {
            _Items.Clear();
            if (collcontainer_ != null) {
                // The owner receives null rather than an Element, and only after the list is
                // already empty.
                collcontainer_.Cleared(propertyName_, null);
            }
        }

        protected virtual void RemoveAt(int index)
        {
            // Read before removing so the record can carry the item; a bad index throws here,
            // before anything changes.
            T obj = this[index];
            _Items.RemoveAt(index);
            if (collcontainer_ != null) {
                ElementRemoved<T> container = new ElementRemoved<T>();
                container.ChangedObject = obj;
                collcontainer_.Removed(propertyName_, container);
            }
        }

        bool ICollection<T>.Remove(T obj)
        {
            // Removes only the first occurrence, found by the list's default equality.
            bool result = _Items.Remove(obj);
            if (collcontainer_ != null) {
                ElementRemoved<T> container = new ElementRemoved<T>();
                container.ChangedObject = obj;
                collcontainer_.Removed(propertyName_, container);
            }
            return result;
        }

        public virtual bool Contains(T obj)
        {
            return _Items.Contains(obj);
        }

        public virtual int IndexOf(T obj)
        {
            return _Items.IndexOf(obj);
        }

        /// <summary>
        /// Accepts an int, short, ushort or uint boxed as object; any other type, such as long or
        /// byte, throws ArgumentException. For example, GetItem(2u) returns _Items[2], GetItem(-1)
        /// throws ArgumentException, and an index at or past Count throws from the list. A uint
        /// above int.MaxValue makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        public virtual T GetItem(object index)
        {
            if (index == null) {
                throw new ArgumentNullException("index");
            }
            int i;
            if (index is ushort || index is uint || index is short || index is int) {
                i = Convert.ToInt32(index);
                if (i < 0) {
                    throw new ArgumentException("index can't be less than zero.");
                }
            } else {
                throw new ArgumentException("index has not a correct type.");
            }
            return _Items[i];
        }

        /// <summary>
        /// Goes through GetItem, so the same type and range rules apply.
        /// </summary>
        public virtual T this[int index] {
            get {
                return GetItem(index);
            }
        }

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null) {
                throw new ArgumentNullException("array");
            }
            _Items.CopyTo(array, arrayIndex);
        }

        public virtual bool IsReadOnly {
            get { return true; }
        }

        public virtual bool IsSynchronized {
            get { return true; }
        }

        public virtual int Count {
            get { return _Items.Count; }
        }

        private object syncObject = new object();

        public virtual object SyncRoot {
            get { return syncObject; }
        }

        #endregion ICollection implementation

        #region IEnumerable implementation

        public virtual IEnumerator GetEnumerator()
        {
            // A foreach over the collection binds to this public method, so loops receive items
            // through CollectionEnumerator as object and cast them.
            return new CollectionEnumerator((IEnumerator)_Items.GetEnumerator());
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Returns the list's own enumerator, which throws on MoveNext if the list changed
            // during the loop.
            return (IEnumerator<T>)_Items.GetEnumerator();
        }

        #endregion IEnumerable implementation

        #region IDisposable implementation

        public virtual void Dispose()
        {
            // Only empties the list without calling the owner, and the collection stays usable
            // afterward.
            _Items.Clear();
        }

        #endregion IDisposable implementation
    }
}
