/*
 * TLS protocol constants; Tls13 is cast from a raw number instead of an enum member.
 */
namespace System.Security.Authentication
{
    public static class SslProtocolsExtensions
    {
        public const SslProtocols Tls12 = SslProtocols.Tls12;
        public const SslProtocols Tls13 = (SslProtocols)12288;
    }
}
