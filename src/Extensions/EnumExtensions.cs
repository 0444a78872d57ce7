/*
 * Treats enum values as bit sets by converting both operands to UInt64 and comparing or combining
 * the bits. The results of combining are converted back to the enum type T. A failed conversion
 * gives false from the tests and an ArgumentException from the combining methods.
 */
namespace Common.Extensions
{
    using System;

    public static class EnumExtensions
    {
        private class CastHelper
        {
            internal static T Cast<T>(object o)
            {
                return (T)o;
            }
        }

        public static bool Isset<T>(this Enum type, T value)
        {
            try
            {
                // True when every bit of value is present; for example, 0b0110 with 0b0010 gives
                // true, and a zero value always counts as set. A failed conversion, such as a
                // negative underlying value, returns false.
                return ((Convert.ToUInt64(type) & Convert.ToUInt64(value)) == Convert.ToUInt64(value));
            }
            catch
            {
                return false;
            }
        }

        public static bool Is<T>(this Enum type, T value)
        {
            try
            {
                return (Convert.ToUInt64(type) == Convert.ToUInt64(value));
            }
            catch
            {
                return false;
            }
        }

        public static T Set<T>(this Enum type, T value)
        {
            try
            {
                // ORs the bits, so 0b0100 with 0b0001 gives 0b0101 as T. Any failure is rethrown
                // as ArgumentException with the original as inner exception.
                return (T)Enum.ToObject(typeof(T), Convert.ToUInt64(type) | Convert.ToUInt64(value));
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    string.Format(
                        "Could not append value from enumerated type '{0}'.",
                        typeof(T).Name), ex);
            }
        }

        public static T UnSet<T>(this Enum type, T value)
        {
            try
            {
                // Clears the bits of value, so 0b0111 without 0b0010 gives 0b0101.
                return (T)Enum.ToObject(typeof(T), Convert.ToUInt64(type) & ~Convert.ToUInt64(value));
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    string.Format(
                        "Could not remove value from enumerated type '{0}'.",
                        typeof(T).Name), ex);
            }
        } 
    }
}
