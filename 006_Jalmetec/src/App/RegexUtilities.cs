using System;
using System.Text.RegularExpressions;

namespace Jalmetec.App
{
    public static class RegexUtilities
    {
        /// <summary>
        /// One @ with text on both sides, a dot in the domain and no whitespace, e.g. a@b.com.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(email) &&
                       Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.None, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
    }
}
