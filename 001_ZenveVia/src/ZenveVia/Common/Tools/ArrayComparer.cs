/*
 * An equality comparer that treats two arrays as equal when they have the same length and equal
 * elements in order, so distinct instances with the same contents match and hash alike. Byte
 * arrays take a direct loop that skips the generic comparer, and other element types go through
 * EqualityComparer<T>.Default. A shared Instance removes the need to create comparers.
 */
using System;
using System.Collections.Generic;

namespace ZenveVia.Common.Tools
{
    public class ArrayComparer<T> : IEqualityComparer<T[]> where T : IEquatable<T>
    {
        /// <summary>
        /// The hash is seeded with the array length and mixed with this multiplier at each element.
        /// For example, the byte array {1} hashes to (1 * 358801697) ^ 1 = 358801696.
        /// </summary>
        private const int HashCodePrimeFactor = 358801697;

        public static ArrayComparer<T> Instance { get; } = new ArrayComparer<T>();

        public bool Equals(T[] x, T[] y)
        {
            // Reference equality settles the case of the same instance, and also the case where
            // both arrays are null.
            if (x == y)
            {
                return true;
            }

            if (x == null)
            {
                return false;
            }

            if (y == null)
            {
                return false;
            }

            if (x.Length != y.Length)
            {
                return false;
            }

            // The type check is fixed for each closed generic type. The cast goes through object
            // because a T[] can't be cast to byte[] directly.
            if (typeof(T) == typeof(byte))
            {
                return FastEquals((byte[])(object)x, (byte[])(object)y);
            }

            var comparer = EqualityComparer<T>.Default;

            for (int i = 0; i < x.Length; i++)
            {
                if (!comparer.Equals(x[i], y[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(T[] array)
        {
            // Null hashes to 0, the same as an empty array, but Equals still keeps the two apart.
            if (array == null)
            {
                return 0;
            }

            if (typeof(T) == typeof(byte))
            {
                return FastGetHashCode((byte[])(object)array);
            }

            var comparer = EqualityComparer<T>.Default;
            int hashCode = array.Length;

            foreach (T value in array)
            {
                hashCode = (hashCode * HashCodePrimeFactor) ^ comparer.GetHashCode(value);
            }

            return hashCode;
        }

        private static bool FastEquals(byte[] x, byte[] y)
        {
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static int FastGetHashCode(byte[] array)
        {
            int hashCode = array.Length;

            foreach (byte value in array)
            {
                hashCode = (hashCode * HashCodePrimeFactor) ^ value;
            }

            return hashCode;
        }
    }
}
