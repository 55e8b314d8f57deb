/*
 * Keeps its entries in an in-memory Dictionary built with the caller's key comparer and exposes it
 * as an IDictionary. The indexer setter, Add, Clear and Remove are the ways to change it, and each
 * change ends with the base class's Save. Reads, enumeration and CopyTo go straight to the inner
 * dictionary and do not save. Values that are set or added are handed to HandleItemAdded before
 * the save.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvnoVia
{
    public class PersistedDictionary<TKey, TValue> : PersistedCollection<TValue>, IDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> memoryStore;

        public PersistedDictionary(PersistedDao parentDao, IEqualityComparer<TKey> comparer) : base(parentDao)
        {
            // The comparer decides which keys count as the same; with
            // StringComparer.OrdinalIgnoreCase, "Net" and "net" would share one entry.
            memoryStore = new Dictionary<TKey, TValue>(comparer);
        }

        /// <summary>
        /// Setting a value saves even when it equals the one already stored.
        /// </summary>
        public TValue this[TKey key]
        {
            get => memoryStore[key];
            set
            {
                memoryStore[key] = value;
                // Runs for a replaced value as well as for a new key.
                HandleItemAdded(value);
                Save();
            }
        }

        public ICollection<TKey> Keys => memoryStore.Keys;

        public ICollection<TValue> Values => memoryStore.Values;

        public int Count => memoryStore.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// Throws on a key already present, as Dictionary does, without saving.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            memoryStore.Add(key, value);
            HandleItemAdded(value);
            Save();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            memoryStore.Clear();
            // Saves even when the dictionary was already empty.
            Save();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>) memoryStore).Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            return memoryStore.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>) memoryStore).CopyTo(array, arrayIndex);
        }

        public bool Remove(TKey key)
        {
            var itemRemoved = memoryStore.Remove(key);
            if (itemRemoved)
            {
                // A key that was not present leaves the store unsaved.
                Save();
            }

            return itemRemoved;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // The value must also match, by the default equality of TValue, before the key is
            // removed. A pair with the right key but another value returns false and removes
            // nothing.
            return Contains(item) && Remove(item.Key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return memoryStore.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Changing the dictionary during enumeration invalidates this enumerator, as with any
            // Dictionary.
            return memoryStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return memoryStore.GetEnumerator();
        }
    }
}
