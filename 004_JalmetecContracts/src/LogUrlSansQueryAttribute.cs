using System;
using System.Diagnostics.CodeAnalysis;
using Destructurama.Attributed;
using Serilog.Core;
using Serilog.Events;

namespace Jalmetec.Contracts
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LogUrlSansQueryAttribute : Attribute, IPropertyDestructuringAttribute
    {
        public const string UnparseableSentinel = "[UNPARSEABLE_URL]";

        /// <summary>
        /// If the given URL is valid aka parseable, return the URL without the query aka \?.+$ re
        ///
        /// If the given URL is not parseable, instead of raising an exception, return a known "UNPARSEABLE_URL" for
        /// logging, and let the downstream consumer handle the unparseable URL.
        /// </summary>
        /// <returns>String representation including the scheme (e.g. https), authority, and absolute path</returns>
        public static string? RedactUrl(string? url)
        {
            if (string.IsNullOrEmpty(url))
                return url;

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return UnparseableSentinel;

            return $"{uri.Scheme}://{uri.Authority}{uri.AbsolutePath}";
        }

        public bool TryCreateLogEventProperty(string name, object? value, ILogEventPropertyValueFactory propertyValueFactory, out LogEventProperty? property)
        {
            var destructuredValue = RedactUrl(value as string);
            property = new LogEventProperty(name, new ScalarValue(destructuredValue));
            return true;
        }
    }
}
