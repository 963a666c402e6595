// Stand-in for the UrlCombineLib package (not served here): only the Combine extensions the code calls.
using System;

namespace UrlCombineLib
{
    public static class UrlCombine
    {
        /// <summary>
        /// Joins a base URL and a relative part with exactly one slash; a query part ("?...") is appended as it is.
        /// </summary>
        public static string Combine(this string baseUrl, string relative)
        {
            if (string.IsNullOrEmpty(relative))
            {
                return baseUrl;
            }

            if (relative.StartsWith("?"))
            {
                return baseUrl + relative;
            }

            return baseUrl.TrimEnd('/') + "/" + relative.TrimStart('/');
        }

        /// <summary>
        /// The same joining for a Uri.
        /// </summary>
        public static Uri Combine(this Uri baseUri, string relative)
        {
            return new Uri(baseUri.OriginalString.Combine(relative));
        }
    }
}
