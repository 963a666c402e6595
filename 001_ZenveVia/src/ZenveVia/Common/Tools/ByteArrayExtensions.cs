using System;
using System.Text;

namespace ZenveVia.Common.Tools
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Holds one entry per byte value so formatting does a single array lookup per byte.
        /// </summary>
        private static readonly string[] ToAsciiMap;

        static ByteArrayExtensions()
        {
            ToAsciiMap = new string[256];


            for (int i = 0; i < ToAsciiMap.Length; i++)
            {
                // Printable bytes 0x20 through 0x7E map to themselves; all others become an escape
                // such as 0x0A to "\x0A".
                ToAsciiMap[i] = i >= 0x20 && i < 0x7F ? new string((char)i, 1) : $"\\x{i:X2}";
            }
        }

        /// <summary>
        /// Создает строковое представление массива в BASE64
        /// </summary>
        /// <param name="array">Массив байт</param>
        /// <returns>Строковое представление массива</returns>
        public static string ToBase64(this byte[] array)
        {
            return Convert.ToBase64String(array);
        }

        /// <summary>
        /// Создает строковое представление массива в HEX
        /// </summary>
        /// <param name="array">Массив байт</param>
        /// <returns>Строковое представление массива</returns>
        public static string ToBase16(this byte[] array, bool upperCase = false)
        {
            return ToBase16(array, 0, array.Length, upperCase);
        }
    
        /// <summary>
        /// Создает строковое представление массива в HEX с параметрами
        /// </summary>
        /// <param name="array">Массив байт</param>
        /// <param name="offset">Смещение в массиве</param>
        /// <param name="length">Длина копируемой области</param>
        /// <returns>Строковое представление массива</returns>
        /// <exception cref="ArgumentNullException">Если массив null</exception>
        /// <exception cref="ArgumentOutOfRangeException">Происходит, когда offset или length меньше 0 или больше источника</exception>
        public static string ToBase16(this byte[] array, int offset, int length, bool upperCase = false)
        {
            // Adding 0x37 to 10 gives 'A' and adding 0x57 gives 'a', so digits 10 to 15 become
            // letters in the chosen case.
            int letterOffset = upperCase ? 0x37 : 0x57;

            char ToHexChar(int n) => (char)(n + (n < 10 ? 0x30 : letterOffset));

            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            if (offset < 0 || offset > array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            // This is written as offset > Length - length so the check cannot overflow when offset
            // + length exceeds int.MaxValue.
            if (length < 0 || offset > array.Length - length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            // Capacity is sized for the whole array even when only a slice is formatted.
            var sb = new StringBuilder(array.Length * 2);

            for(int i = offset; i < offset + length; i++)
            {
                byte b = array[i];

                // The high nibble goes first, so byte 0xAB formats as "ab" or "AB".
                sb.Append(ToHexChar(b >> 4));
                sb.Append(ToHexChar(b & 0xF));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Создает строковое представление массива в ASCII
        /// </summary>
        /// <param name="array">Массив байт</param>
        /// <returns>Строковое представление массива</returns>
        public static string ToAsciiString(this byte[] array)
        {
            // The first pass totals the exact output length so the builder never has to grow.
            int totalLen = 0;

            // A null array throws NullReferenceException here; there is no argument check in this
            // method.
            foreach(byte b in array)
            {
                totalLen += ToAsciiMap[b].Length;
            }

            var sb = new StringBuilder(totalLen);

            foreach (byte b in array)
            {
                sb.Append(ToAsciiMap[b]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Отыскивает позицию первого вхождения массива в массив
        /// </summary>
        /// <param name="array">Массив, в котором происходит поиск</param>
        /// <param name="bytes">Массив для поиска</param>
        /// <returns>Индекс найденного байта или -1</returns>
        /// <exception cref="ArgumentNullException">Происходит, если один из параметров null</exception>
        public static int IndexOf(this byte[] array, byte[] bytes)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            if (bytes.Length == 0)
            {
                // An empty pattern matches at index 0, even when the searched array is empty.
                return 0;
            }

            // first byte in array to look for.
            byte first = bytes[0];
            // to prevent infinite loop cache next offet is last search.
            int lastStart = 0;

            // Maximum position to start search (inclusive).
            int maxStart = array.Length - bytes.Length;

            while (lastStart <= maxStart)
            {
                // Try find the next occurence of first.
                int nextStart = Array.IndexOf(array, first, lastStart);

                // A first-byte hit past maxStart cannot hold the whole pattern, so the search
                // stops there.
                if (nextStart < 0 || nextStart > maxStart)
                {
                    break;
                }

                bool found = true;

                for (int i = 0; i < bytes.Length && found; ++i)
                {
                    found = array[nextStart + i] == bytes[i];
                }

                if (found)
                {
                    return nextStart;
                }

                // Restarting one past the last candidate always moves forward, so the loop ends;
                // worst case it runs in O(n*m).
                lastStart = nextStart + 1;
            }

            // Not found.
            return -1;
        }

        /// <summary>
        /// Отрезает часть массива байт
        /// </summary>
        /// <param name="array">Исходный массив байт</param>
        /// <param name="index">Индекс, с которого необходимо начать копирование</param>
        /// <param name="length">Длина области для копирования в байтах</param>
        /// <returns>Новый массив байт</returns>
        /// <exception cref="ArgumentNullException">Если на входе был пустой массив</exception>
        /// <exception cref="ArgumentOutOfRangeException">Невалидный index или length</exception>
        public static byte[] Slice(this byte[] array, int index, int length)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            // An index equal to Length is rejected even with length 0, so an empty slice from an
            // empty array always throws.
            if (index < 0 || index >= array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // index + length can overflow for very large lengths and pass this check; BlockCopy
            // then throws.
            if (length < 0 || index + length > array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            byte[] result = new byte[length];
            Buffer.BlockCopy(array, index, result, 0, length);
            return result;
        }
    }
}
