using System.Collections.Generic;

namespace RallaLix.Model.Collection
{
    /// <summary>
    /// Keyed queue. Without isAllowDuplicates, Enqueue refuses a key that is already queued. A key
    /// that is not queued reads as default(TValue).
    /// </summary>
    public class LeafQueue<TValue, TKey>
    {
        private readonly List<KeyValuePair<TKey, TValue>> items = new List<KeyValuePair<TKey, TValue>>();
        private readonly bool isAllowDuplicates;
        private readonly AddDirection direction;

        public LeafQueue(bool isAllowDuplicates) : this(isAllowDuplicates, AddDirection.ToEnd)
        {
        }

        public LeafQueue(bool isAllowDuplicates, AddDirection direction)
        {
            this.isAllowDuplicates = isAllowDuplicates;
            this.direction = direction;
        }

        public bool Enqueue(TKey key, TValue value)
        {
            if (!isAllowDuplicates && IndexOf(key) != -1)
            {
                return false;
            }
            items.Insert(direction == AddDirection.ToBegin ? 0 : items.Count, new KeyValuePair<TKey, TValue>(key, value));
            return true;
        }

        public TValue GetBy(TKey key)
        {
            int index = IndexOf(key);
            return index != -1 ? items[index].Value : default(TValue);
        }

        public TValue this[TKey key]
        {
            get { return GetBy(key); }
        }

        /// <summary>
        /// Removes the first entry with this key.
        /// </summary>
        public bool Remove(TKey key)
        {
            int index = IndexOf(key);
            if (index != -1)
            {
                items.RemoveAt(index);
            }
            return index != -1;
        }

        /// <summary>
        /// -1 when the value is not queued.
        /// </summary>
        public int GetIndexByElem(TValue value)
        {
            return items.FindIndex(delegate(KeyValuePair<TKey, TValue> item) { return EqualityComparer<TValue>.Default.Equals(item.Value, value); });
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public void Clear()
        {
            items.Clear();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        private int IndexOf(TKey key)
        {
            return items.FindIndex(delegate(KeyValuePair<TKey, TValue> item) { return EqualityComparer<TKey>.Default.Equals(item.Key, key); });
        }
    }
}
