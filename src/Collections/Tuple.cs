/*
 * Pairs two values with value equality: two tuples are equal when both items compare equal with
 * Equals, and the hash mixes both item hashes.
 */
using System;

namespace Common.Collections
{
    public class Tuple<T1,T2>
    {
        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
        public Tuple(T1 a, T2 b)
        {
            Item1 = a;
            Item2 = b;
        }
        public override bool Equals(object obj)
        {
            Tuple<T1, T2> other = obj as Tuple<T1, T2>;
            if ((object)other == null)
                return false;
            if (other.Item1.Equals(Item1))
            {
                return other.Item2.Equals(Item2);
            }
            return false;
        }
        /// <summary>
        /// For example, item hashes 1 and 2 give (13*7+1)*7+2 = 646; both items must be non-null
        /// here, as in Equals and ToString.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = (hash * 7) + Item1.GetHashCode();
            hash = (hash * 7) + Item2.GetHashCode();
            return hash;
        }
        public static bool operator !=(Tuple<T1,T2> a, Tuple<T1,T2> b)
        {
            return !a.Equals(b);
        }
        /// <summary>
        /// Delegates to a.Equals(b), so the left operand must not be null.
        /// </summary>
        public static bool operator ==(Tuple<T1, T2> a, Tuple<T1, T2> b)
        {
            return a.Equals(b);
        }
        public override string ToString()
        {
            return Item1.ToString() + " : " + Item2.ToString();
        }
    }
}
