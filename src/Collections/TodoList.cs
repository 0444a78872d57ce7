using System;
using System.Collections.Generic;

namespace Common.Collections
{
    /// <summary>
    /// Items are keyed by themselves with the time each becomes due; an item can appear at most
    /// once.
    /// </summary>
    public class TodoList<T>
        where T : class
    {
        SerializableDictionary<T, DateTime> items;
        SerializableDictionary<T, DateTime> Items
        {
            get
            {
                if (items == null)
                    items = new SerializableDictionary<T, DateTime>();
                return items;
            }
        }

        public TodoList(IDictionary<T, DateTime> items)
        {
            // Copies the given dictionary, so later changes to the caller's dictionary do not
            // affect this list.
            this.items = new SerializableDictionary<T, DateTime>(items);
        }
        public TodoList()
        { }
        public bool Contains(T item)
        {
            return Items.ContainsKey(item);
        }
        /// <summary>
        /// Add item into List and at what time should item be used
        /// </summary>
        /// <param name="item"></param>
        /// <param name="when"></param>
        public void Add(T item, DateTime when)
        {
            // Null is rejected because dictionary keys cannot be null; a duplicate throws instead
            // of moving the due time.
            if (item == null)
                throw new ArgumentNullException("TodoList.Add() argument cannot be null!");
            if (Contains(item))
                throw new ArgumentException("Item already in TodoList!");
            Items.Add(item, when);
        }
        public void Clear()
        {
            Items.Clear();
        }
        /// <summary>
        /// Return number of all entries in
        /// the TodoList
        /// </summary>
        public int Count
        {
            get { return Items.Count; }
        }
        public void Remove(T item)
        {
            if (Contains(item))
                Items.Remove(item);
        }
        /// <summary>
        /// Check if there is any new items in list
        /// </summary>
        /// <returns></returns>
        public bool HasReadyItems(DateTime Now)
        {
            // Ready means strictly earlier than Now; an item due exactly at Now is not ready yet.
            bool ret = false;
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                if (Now > e.Current.Value)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Root all entries that are now ready
        /// (are older then Now) from to-do list
        /// and return the entries
        /// </summary>
        /// <param name="Now"></param>
        /// <returns></returns>
        public IEnumerable<T> Remove(DateTime Now)
        {
            List<T> removed = new List<T>();

            // Due keys are first gathered into a list and only removed afterwards, because
            // removing entries from the dictionary while enumerating it would throw.
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                if (Now > e.Current.Value)
                    removed.Add(e.Current.Key);
            }
            foreach (T item in removed)
            {
                if (Contains(item))
                    Remove(item);
            }
            return removed;
        }
        /// <summary>
        /// Remove one item which is oldest from Now and
        /// which time isnt in the future
        /// </summary>
        /// <param name="Now"></param>
        /// <returns></returns>
        public T RemoveOne(DateTime Now)
        {
            // Finds the earliest due time among the ready items. For example, with Now at 10:00
            // and items due at 09:00 and 09:30, the 09:00 item is removed and returned. When
            // nothing is ready, null is returned.
            T ret = default(T);
            DateTime minFound = DateTime.MaxValue;
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                if (Now > e.Current.Value)
                {
                    if (e.Current.Value < minFound)
                    {
                        ret = e.Current.Key;
                        minFound = e.Current.Value;
                    }
                }
            }
            if (ret != null && Contains(ret))
                Remove(ret);
            return ret;
        }
        /// <summary>
        /// Builds a new dictionary rather than updating in place, because changing values during
        /// enumeration would throw. Every due time shifts by span; a result past DateTime.MaxValue
        /// throws.
        /// </summary>
        public void AddDelay(TimeSpan span)
        {
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            SerializableDictionary<T, DateTime> newItems = new SerializableDictionary<T, DateTime>();
            while (e.MoveNext())
            {
                newItems.Add(e.Current.Key, e.Current.Value + span);
            }
            items = newItems;

        }
        /// <summary>
        /// Return true if there is at least one item that position
        /// in todolist match provided predicate
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public bool Contains(Predicate<T> match)
        {
            bool found = false;
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                if (match(e.Current.Key))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// Find and return the item which matches the provided
        /// predicate. Return null if the item was not found.
        /// </summary>
        /// <param name="match">predicate indicating a match</param>
        /// <returns></returns>
        public T Find(Predicate<T> match)
        {
            T found = default(T);
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                if (match(e.Current.Key))
                {
                    found = e.Current.Key;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// Find all entries that match the provided predicate. If none
        /// are found, an empty list is returned.
        /// </summary>
        /// <param name="match">predicate indicating a match</param>
        /// <returns></returns>
        public IEnumerable<T> FindAll(Predicate<T> match)
        {
            List<T> foundList = new List<T>();
            Dictionary<T, DateTime>.Enumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                if (match(e.Current.Key))
                {
                    foundList.Add(e.Current.Key);
                }
            }
            return foundList;
        }
        public override string ToString()
        {
            // Only the total count is shown; the text after "Ready:" is always left empty.
            return "Items: " + Items.Count + ", Ready: ";
        }
        public Dictionary<T, DateTime>.Enumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        /// <summary>
        /// Stores the given dictionary itself, not a copy, so later changes by the caller show up
        /// in this list.
        /// </summary>
        public void SetItems(SerializableDictionary<T, DateTime> items)
        {
            this.items = items;
        }
        public SerializableDictionary<T, DateTime> GetItems()
        {
            // Returns a copy. If no items were ever added or set, the field is still null at this
            // point.
            return new SerializableDictionary<T,DateTime>(items);
        }
    }
}
