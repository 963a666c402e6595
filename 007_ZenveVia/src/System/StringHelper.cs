/*
 * Extension methods declared in the System namespace, so they apply to any string wherever System
 * is imported. The file has null or empty checks, a Contains that takes a StringComparison, and
 * parse helpers that return 0 or null instead of throwing. Mask and Stuff overwrite a run of
 * characters with '*': Mask picks the run and Stuff does the replacing.
 */
namespace System
{
	using System.Text;

	public static class StringHelper
	{
		public static bool IsNoe(this string str)
		{
			return string.IsNullOrEmpty(str);
		}

		public static bool IsNows(this string str)
		{
			return string.IsNullOrWhiteSpace(str);
		}

		public static bool IsNullOrEmpty(this string str)
		{
			return string.IsNullOrEmpty(str);
		}

		public static bool IsNullOrWhiteSpace(this string str)
		{
			return string.IsNullOrWhiteSpace(str);
		}

		public static bool Contains(this string str, string strToContain, StringComparison stringComparison)
		{
			return str.IndexOf(strToContain, stringComparison) != -1;
		}

		public static int ToIntOrDefault(this string str)
		{
			if (!int.TryParse(str, out var result))
			{
				// Also 0 for null, non-numeric text and values outside the int range.
				return 0;
			}

			return result;
		}

		public static int? ToInt32(this string str)
		{
			if (!int.TryParse(str, out var result))
			{
				return null;
			}

			return result;
		}

		public static long? ToInt64(this string str)
		{
			if (!long.TryParse(str, out var result))
			{
				return null;
			}

			return result;
		}

		public static bool? ToBoolean(this string str)
		{
			if (!bool.TryParse(str, out var result))
			{
				return null;
			}

			return result;
		}

		public static string Mask(this string str)
		{
			return str.Mask(4);
		}

		public static string Mask(this string str, int count)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			// Stuff receives count / 2 as its start and Length - count as its length, so count / 2
			// characters stay at the front and the rest of count at the back. For example,
			// "1234567890" with 4 gives start 2 and length 6, which is "12******90". A string no
			// longer than count comes back unchanged.
			var start = str.Length - count;
			return str.Stuff('*', count / 2, start);
		}

		public static string Stuff(this string str, char c, int start, int count)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			// Clamping keeps both bounds within the string. A negative count leaves stop below
			// start, so the middle loop writes nothing.
			if (start > str.Length)
			{
				start = str.Length;
			}

			var stop = start + count;
			if (stop > str.Length)
			{
				stop = str.Length;
			}

			var sb = new StringBuilder(str.Length);

			var i = 0;

			for (; i < start; i++)
			{
				sb.Append(str[i]);
			}

			for (; i < stop; i++)
			{
				sb.Append(c);
			}

			for (; i < str.Length; i++)
			{
				sb.Append(str[i]);
			}

			return sb.ToString();
		}
	}
}
