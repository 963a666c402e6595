/*
 * Exposes TLS protocol values as constants; Tls13 is cast from a raw number instead of named
 * through the enum.
 */
namespace System.Net
{
    public static class SecurityProtocolTypeExtensions
    {
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;
    }
}
