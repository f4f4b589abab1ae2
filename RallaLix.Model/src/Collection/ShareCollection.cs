/*
 * Treats a share's identity as its Alias and NetId pair rather than object equality. IndexOf is
 * overridden to match on that pair, and Add, Insert and Remove all use it, so with duplicates off
 * a second share with the same Alias and NetId is skipped even when it is a different object.
 * Remove finds the share and removes it by index, so the owner is told about the stored instance.
 */
using System.Collections.Generic;
using System;
using System.Collections;

namespace RallaLix.Model.Collection
{
    [Serializable()]
    public class ShareCollection : BaseCollection<IShareBase>
    {
        /// <summary>
        /// When false, Add and Insert skip any share whose Alias and NetId pair is already present.
        /// </summary>
        private bool _AllowDuplicates = true;
	
        #region Constructors
        public ShareCollection() : 
        base() {
            _AllowDuplicates = true;
        }
		
        public ShareCollection(bool isAllowDuplicates) : 
        base() {
            _AllowDuplicates = isAllowDuplicates;
        }
		
        public ShareCollection(bool isAllowDuplicates, ICollectionContainer<IShareBase> owner, string propertyName): base(owner, propertyName)
        {
            _AllowDuplicates = isAllowDuplicates;
        }
		
        public ShareCollection(ICollectionContainer<IShareBase> owner, string propertyName): base(owner, propertyName)
        {
            _AllowDuplicates = true;
        }
        #endregion Constructors
        #region ICollection implementation
		
        public override void Add(IShareBase obj)
        {
            // IndexOf reads obj.Alias, so a null share throws here when duplicates are off; when
            // they are allowed the check is skipped and null goes in.
            if (!_AllowDuplicates && IndexOf(obj) != -1) {
                return ;
            }
            base.Add(obj);
        }
		
        /// <summary>
        /// Unlike BaseCollection.AddRange, each item goes through Add, so duplicates are filtered
        /// and the owner hears of every item.
        /// </summary>
        public override void AddRange(ICollection<IShareBase> collection)
        {
            IEnumerator<IShareBase> list = collection.GetEnumerator();
            while (list.MoveNext()) {
                Add(list.Current);
            }
        }
		
        public void AddRange(IShareBase[] obj)
        {
            for (int i = 0; i < obj.Length; i++) {
                Add(obj[i]);
            }
        }
		
        public override void Insert(int index, IShareBase obj)
        {
            if (!_AllowDuplicates && IndexOf(obj) != -1) {
                return ;
            }
            base.Insert(index, obj);
        }
		
        public override void Clear()
        {
            base.Clear();
        }
		
        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
		
        public override bool Remove(IShareBase obj)
        {
            // Suppose the list holds (docs, n1) and the argument is another object with (docs,
            // n1): ind is 0, item 0 is removed, the owner gets the stored share, and true comes
            // back. When nothing matches, false is returned with no callback.
            int ind = IndexOf(obj);
            if (ind != -1) {
                base.RemoveAt(ind);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Matches on Alias alone, so with shares (docs, n1) and (docs, n2) Contains("docs") is
        /// true, even though IndexOf treats them as two shares.
        /// </summary>
        public bool Contains(string name)
        {
            foreach (IShareBase share in this) {
                if (share.Alias == name) {
                    return true;
                }
            }
            return false;
        }
		
        public override int IndexOf(IShareBase obj)
        {
            string name = obj.Alias;
            string netId = obj.NetId;
            return IndexOf(name, netId);
        }

        /// <summary>
        /// Compares both fields; for example, (docs, n2) does not match a stored (docs, n1).
        /// </summary>
        private int IndexOf(string name, string netId)
        {
            int i = 0;
            foreach (IShareBase share in this) {
                if (share.NetId == netId && share.Alias == name) {
                    return i;
                }
                i++;
            }
            return -1;
        }
		
        #endregion ICollection implementation
    }
}
