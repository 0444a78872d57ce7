/*
 * A first-in, first-out queue on a linked list that is created on first use, which also lets a
 * queued value be dropped from the middle. Enqueue appends at the tail while Dequeue and Peek read
 * the head. Both return default(T) instead of throwing when empty, so a null or zero result can
 * mean an empty queue or a stored default.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Collections
{
    public class DropQueue<T>
    {
        LinkedList<T> list;
        LinkedList<T> List
        {
            get
            {
                if (list == null)
                    list = new LinkedList<T>();
                return list;
            }
        }

        public void Enqueue(T value)
        {
            List.AddLast(value);
        }
        public T Dequeue()
        {
            T ret = default(T);
            if (List.Count > 0)
            {
                ret = List.First.Value;
                List.RemoveFirst();
            }
            return ret;
        }
        public void Enqueue(IEnumerable<T> values)
        {
            foreach (T value in values)
            {
                List.AddLast(value);
            }
        }
        public T Peek()
        {
            T ret = default(T);
            if (List.Count > 0)
            {
                ret = List.First.Value;
            }
            return ret;
        }
        public int Count
        {
            get { return List.Count; }
        }
        public void Clear()
        {
            List.Clear();
        }
        /// <summary>
        /// Removes only the first matching occurrence, found with the default equality comparer;
        /// later duplicates stay queued.
        /// </summary>
        public void Drop(T value)
        {
            if (List.Contains(value))
                List.Remove(value);
        }
        public void CopyTo(T[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }
}
