/*
 * Converts between text or bytes and base64url, the base64 variant that uses '-' and '_' in place
 * of '+' and '/' and drops '=' padding. Decoding maps those two characters back, restores padding
 * from the length and hands the result to Convert.FromBase64String. Encoding runs
 * Convert.ToBase64String, then strips the padding and swaps the characters. Text passes through
 * UTF-8 in both directions.
 */
using System;
using System.Text;

namespace LanlaLia.Services
{
    public static class Base64UrlEncoder
    {
        /// <summary>
        /// The two alphabet characters that differ between standard base64 and base64url, and the
        /// padding strings appended when decoding.
        /// </summary>
        private static readonly char x62std = '+';
        private static readonly char x63std = '/';
        private static readonly char x62url = '-';
        private static readonly char x63url = '_';
        private static readonly char pad1 = '=';
        private static readonly string pad2 = "==";

        /// <summary>
        /// Throwing form of TryDecode, for callers that treat bad input as an error.
        /// </summary>
        public static string Decode(string str)
        {
            if (!TryDecode(str, out var result))
            {
                throw new FormatException("Input string is not a valid base64url-encoded string.");
            }

            return result;
        }

        public static bool TryDecode(string str, out string result)
        {
            result = null;

            if (!TryDecodeBytes(str, out var bytes))
            {
                return false;
            }

            // Bytes that are not valid UTF-8 do not make this fail; the decoder puts replacement
            // characters in their place.
            result = Encoding.UTF8.GetString(bytes);

            return true;
        }

        /// <summary>
        /// str must not be null, since Replace is called on it before any check.
        /// </summary>
        public static bool TryDecodeBytes(string str, out byte[] result)
        {
            result = null;

            str = str.Replace(x62url, x62std);
            str = str.Replace(x63url, x63std);

            // Each 4 base64 characters carry 3 bytes, so unpadded input ends with 2 or 3 leftover
            // characters. A 6-character input has 6 % 4 = 2 and gets '=='; a 7-character one gets
            // '='. No byte count leaves a remainder of 1, so that length is rejected.
            switch (str.Length % 4)
            {
                case 0:
                    break;
                case 3:
                    str += pad1;
                    break;
                case 2:
                    str += pad2;
                    break;
                default:
                    return false;
            }

            try
            {
                // A character still outside the standard alphabet makes this throw, and the throw
                // is reported as false.
                result = Convert.FromBase64String(str);
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        public static string Encode(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            return EncodeBytes(Encoding.UTF8.GetBytes(str));
        }

        public static string EncodeBytes(byte[] bytes)
        {
            return EncodeBytes(bytes, 0, bytes.Length);
        }

        public static string EncodeBytes(byte[] bytes, int offset, int length)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            // One byte encodes to two characters plus '==', so it comes back as 2 characters once
            // the padding is trimmed; 3 bytes give 4 characters and need no trimming.
            return Convert.ToBase64String(bytes, offset, length)
                .TrimEnd(pad1)
                .Replace(x62std, x62url)
                .Replace(x63std, x63url);
        }
    }
}
