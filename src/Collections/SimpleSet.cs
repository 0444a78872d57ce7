using System.Collections.Generic;

/// <summary>
/// Implementation of mathematical set
/// but without multithreading support
/// and sets of sets
/// </summary>

namespace Common.Collections
{
    /// <summary>
    /// Class that implements mathematical set
    /// without multithreading support and set of sets
    /// It uses dictionary (hasmap) to store values thus
    /// enabling very simple and fast searches
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SimpleSet<T>
    {
        /// <summary>
        /// Each value is stored as both key and value; only the keys are ever read, and the
        /// dictionary gives the set uniqueness and fast lookups.
        /// </summary>
        Dictionary<T, T> backStore = new Dictionary<T, T>();

        public SimpleSet()
        { }

        public SimpleSet(ICollection<T> items)
        {
            AddRange(items);
        }

        /// <summary>
        /// Add new range of items into existing set
        /// </summary>
        /// <param name="items"></param>
        public void AddRange(ICollection<T> items)
        {
            // The items are added one at a time through Add, so duplicates inside the input
            // collapse instead of throwing. A null collection throws here.
            IEnumerator<T> enums = items.GetEnumerator();
            while (enums.MoveNext())
            {
                Add(enums.Current);
            }

        }

        /// <summary>
        /// See if this item is already in the set
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(T value)
        {
            return backStore.ContainsKey(value);
        }

        /// <summary>
        /// Add this value to set only if it doesnt already exists
        /// </summary>
        /// <param name="value"></param>
        public void Add(T value)
        {
            // The Contains check keeps Dictionary.Add from throwing on a duplicate; adding a value
            // already present is silently ignored.
            if (!Contains(value))
                backStore.Add(value, value);
        }

        /// <summary>
        /// Output an array representation of set
        /// NOT EFFECIENT!!!
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> ToArray()
        {
            // Builds a new List copy on every call, which costs O(n) each time, and despite the
            // name the result is a List, not an array.
            List<T> items = new List<T>();
            Dictionary<T, T>.Enumerator e = backStore.GetEnumerator();
            while (e.MoveNext())
            {
                items.Add(e.Current.Key);
            }
            return items;
        }
    }
}
