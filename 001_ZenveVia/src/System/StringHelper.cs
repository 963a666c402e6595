/*
 * String extensions: null-or-empty checks with nullable-analysis hints, fallbacks, parsing that
 * yields null or 0 on failure, masking, and a common-prefix length found by binary search. Mask
 * delegates to Stuff, which rebuilds the string with one repeated character in place of a middle
 * span.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using NullGuard;

namespace System
{
    public static class StringHelper
    {
        /// <summary>
        /// NotNullWhen(false) lets the compiler treat str as non-null after a false result.
        /// </summary>
        public static bool IsNoe([NotNullWhen(false)] this string str) => string.IsNullOrEmpty(str);
        public static bool IsNows([NotNullWhen(false)] this string str) => string.IsNullOrWhiteSpace(str);
        public static bool IsNullOrEmpty([NotNullWhen(false)] this string str) => string.IsNullOrEmpty(str);
        
        public static bool IsNullOrWhiteSpace([NotNullWhen(false)] this string str) =>
            string.IsNullOrWhiteSpace(str);

        public static string IfNoe([AllowNull] this string str, string fallback) =>
            string.IsNullOrEmpty(str) ? fallback : str;

        public static string IfNows([AllowNull] this string str, string fallback) =>
            string.IsNullOrWhiteSpace(str) ? fallback : str;

        /// <summary>
        /// A null str throws, because IndexOf is called on it.
        /// </summary>
        public static bool Contains(this string str, string strToContain, StringComparison stringComparison)
        {
            return str.IndexOf(strToContain, stringComparison) != -1;
        }

        /// <summary>
        /// Null or unparsable input gives 0, which cannot be told apart from a parsed zero.
        /// </summary>
        public static int ToIntOrDefault(this string str)
        {
            return int.TryParse(str, out var value) ? value : 0;
        }

        public static int? ToInt32(this string str)
        {
            return int.TryParse(str, out var value) ? value : null;
        }

        public static long? ToInt64(this string str)
        {
            return long.TryParse(str, out var value) ? value : null;
        }

        public static bool? ToBoolean(this string str)
        {
            return bool.TryParse(str, out var value) ? value : null;
        }

        public static string Mask(this string str)
        {
            return Mask(str, 4);
        }

        /// <summary>
        /// Keeps count/2 leading and count - count/2 trailing characters and stars the rest, so
        /// 1234567890 with 4 becomes 12******90. A string no longer than count comes back
        /// unchanged, because the span to replace is zero or negative.
        /// </summary>
        public static string Mask(this string str, int count)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            return Stuff(str, '*', count / 2, str.Length - count);
        }

        /// <summary>
        /// start and end are clamped to the length. A negative count leaves end before start, so
        /// the middle loop does nothing and the rest is copied unchanged.
        /// </summary>
        public static string Stuff(this string str, char c, int start, int count)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            if (start > str.Length)
                start = str.Length;
            var end = start + count;
            if (end > str.Length)
                end = str.Length;
            var stringBuilder = new StringBuilder(str.Length);
            var index = 0;
            for (; index < start; ++index)
                stringBuilder.Append(str[index]);
            for (; index < end; ++index)
                stringBuilder.Append(c);
            for (; index < str.Length; ++index)
                stringBuilder.Append(str[index]);
            return stringBuilder.ToString();
        }

        public static int GetCommonPrefixLength(
          string strA,
          string strB,
          StringComparison stringComparison)
        {
            if (strA == null || strB == null)
                return 0;

            // Invariant: the common prefix length lies between low and high, and the first low
            // characters are known to match.
            var low = 0;
            var high = Math.Min(strA.Length, strB.Length);
            // Example, abcdef against abcxef: the full compare fails; [0,3) matches, so low
            // becomes 3; [3,4) differs, so high becomes 4; then middle equals low and 3 is
            // returned.
            while (low < high)
            {
                if (string.Compare(strA, low, strB, low, high - low, stringComparison) == 0)
                    return high;
                var middle = (low + high) / 2;
                // The range has shrunk to a single character that is known to differ, so low is
                // the answer.
                if (middle == low)
                    return low;
                if (string.Compare(strA, low, strB, low, middle - low, stringComparison) == 0)
                    low = middle;
                else
                    high = middle;
            }

            return low;
        }
    }
}
