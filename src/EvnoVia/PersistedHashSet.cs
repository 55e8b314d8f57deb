/*
 * Keeps a set of items in an in-memory HashSet whose uniqueness follows a caller-supplied equality
 * comparer, and calls the base class's Save after successful adds, successful removes and every
 * Clear. Add also calls HandleItemAdded before saving, but only for an item that was not already
 * present. Lookups, set comparisons and enumeration read the in-memory set directly.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvnoVia
{
    public class PersistedHashSet<T> : PersistedCollection<T>, ISet<T>
    {
        /// <summary>
        /// Holds the elements; the comparer given to the constructor decides which items count as
        /// duplicates.
        /// </summary>
        private readonly HashSet<T> memoryStore;

        public PersistedHashSet(PersistedDao parentDao, IEqualityComparer<T> equalityComparer) : base(parentDao)
        {
            memoryStore = new HashSet<T>(equalityComparer);
        }

        public int Count => memoryStore.Count;

        public bool IsReadOnly => false;

        public bool Contains(T item)
        {
            return memoryStore.Contains(item);
        }

        public bool Add(T item)
        {
            // HashSet.Add returns false for an item the comparer already finds in the set, so a
            // duplicate add triggers neither HandleItemAdded nor Save.
            var itemAdded = memoryStore.Add(item);
            if (itemAdded)
            {
                HandleItemAdded(item);
                Save();
            }
            return itemAdded;
        }

        public void ExceptWith(IEnumerable<T> other)
        {
           memoryStore.ExceptWith(other);
        }

        public void IntersectWith(IEnumerable<T> other)
        {
            memoryStore.IntersectWith(other);
        }

        public bool IsProperSubsetOf(IEnumerable<T> other)
        {
            return memoryStore.IsProperSubsetOf(other);
        }

        public bool IsProperSupersetOf(IEnumerable<T> other)
        {
            return memoryStore.IsProperSupersetOf(other);
        }

        public bool IsSubsetOf(IEnumerable<T> other)
        {
            return memoryStore.IsSubsetOf(other);
        }

        public bool IsSupersetOf(IEnumerable<T> other)
        {
            return memoryStore.IsSupersetOf(other);
        }

        public bool Overlaps(IEnumerable<T> other)
        {
            return memoryStore.Overlaps(other);
        }

        public bool SetEquals(IEnumerable<T> other)
        {
            return memoryStore.SetEquals(other);
        }

        public void SymmetricExceptWith(IEnumerable<T> other)
        {
            memoryStore.SymmetricExceptWith(other);
        }

        public void UnionWith(IEnumerable<T> other)
        {
            memoryStore.UnionWith(other);
        }

        void ICollection<T>.Add(T item)
        {
            // The explicit ICollection<T>.Add drops the bool result but still runs the Add above,
            // so it gets the same hook and save.
            Add(item);
        }

        public void Clear()
        {
            // Save runs even when the set was already empty.
            memoryStore.Clear();
            Save();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            memoryStore.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            // Removing an absent item returns false and skips Save.
            var itemRemoved = memoryStore.Remove(item);
            if (itemRemoved)
            {
                Save();
            }

            return itemRemoved;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The cast boxes HashSet's struct enumerator into the interface type.
            return (IEnumerator<T>) memoryStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return memoryStore.GetEnumerator();
        }
    }
}
