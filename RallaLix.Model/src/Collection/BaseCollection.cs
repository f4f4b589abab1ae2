/*
 * Gives ReadOnlyBaseCollection<T> public, overridable mutators, defines the change records passed
 * to an ICollectionContainer, and wraps list enumerators. Add, Clear and Remove go through the
 * base's explicit ICollection members, which call the owner. Insert and RemoveAt call the
 * protected base versions, which also call the owner. AddRange appends without any callback.
 * Subclasses such as ShareCollection override these members to filter duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RallaLix.Model.Collection
{
    [Serializable()]
    public class BaseCollection<T> : ReadOnlyBaseCollection<T>
    {
        #region Constructors

        public BaseCollection():base()
        {
        }

        public BaseCollection(ICollectionContainer<T> collcontainer, string propertyName):base(collcontainer, propertyName)
        {
        }

        #endregion Constructors

        #region ICollection implementation

        public virtual void Add(T obj)
        {
            ((ICollection<T>)this).Add(obj);
        }

        public virtual void AddRange(ICollection<T> collection)
        {
            // Appends straight to the list, so the owner gets no Added call for these items.
            base.AddRange(collection);
        }

        public virtual void Insert(int index, T obj)
        {
            base.Insert(index, obj);
        }

        public virtual void Clear()
        {
            ((ICollection<T>)this).Clear();
        }

        public virtual void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        public virtual bool Remove(T obj)
        {
            return ((ICollection<T>)this).Remove(obj);
        }

        public override bool IsReadOnly {
            get {
                return false;
            }
        }

        #endregion ICollection implementation

        public virtual new T this[int index] {
            get {
                return GetItem(index);
            }
            set {
                // Writes the list directly, with no owner callback.
                _Items[index] = value;
            }
        }
    }

    /// <summary>
    /// Carries the item a change concerns; the subclass type tells the owner which kind of change
    /// it was.
    /// </summary>
    public class Element<T>
    {
        public T ChangedObject = default(T);
    }

    public class ElementInserted<T> : Element<T>
    {
        public T OldElement = default(T);
        /// <summary>
        /// Stays -1 until Insert sets it to the position the new item took.
        /// </summary>
        public int Index = -1;
    }

    public class ElementRemoved<T> : Element<T>
    {
    }

    public class ElementAdded<T> : Element<T>
    {
    }

    public class ElementChanged<T> : Element<T>
    {
        public T ParentObject = default(T);
    }

    #region CollectionEnumerator

    class CollectionEnumerator : IEnumerator, ICloneable
    {
        IEnumerator _List;

        internal CollectionEnumerator(IEnumerator list)
        {
            _List = list;
        }

        #region ICloneable implementation

        public object Clone()
        {
            // This is a shallow copy: the clone holds the same underlying enumerator, so advancing
            // either one advances both.
            return this.MemberwiseClone();
        }

        #endregion ICloneable implementation

        #region IEnumerator implementation

        public virtual bool MoveNext()
        {
            return _List.MoveNext();
        }

        public virtual object Current {
            get {
                return _List.Current;
            }
        }

        public virtual void Reset()
        {
            _List.Reset();
        }

        #endregion IEnumerator implementation
    }

    #endregion CollectionEnumerator
}
