/*
 * Holds fixed UTF-8 byte sequences, paired by name as start and end markers for an API key,
 * customer ID, policy ID, JWT payload and config JSON.
 */
using System.Text;

namespace Jalmetec.Contracts
{
    public static class EmbeddedMarkers
    {
        /// <summary>
        /// GetBytes emits no byte-order mark, so each array holds only the encoded characters of
        /// its string.
        /// </summary>
        private static byte[] T(string str) => Encoding.UTF8.GetBytes(str);

        public static readonly byte[] ApiKeyStart = T("mugiwara");

        public static readonly byte[] ApiKeyEnd = T("luffy");

        public static readonly byte[] CustomerIdStart = T("marshall");
        public static readonly byte[] CustomerIdEnd = T("teach");

        public static readonly byte[] PolicyIdStart = T("garp");

        public static readonly byte[] PolicyIdEnd = T("monkey");

        public static readonly byte[] JwtPayloadStart = T("618a333f-5e1f-4cb7-9952-2d7c9b188b0c");

        public static readonly byte[] JwtPayloadEnd = T("bda469fc-7eb1-4e35-b0e6-afa3a9c1e55f");

        public static readonly byte[] ConfigJsonStart = T("b1cf04cb-103e-42f1-b920-349bb5d5207e");

        public static readonly byte[] ConfigJsonEnd = T("fb3d4f76-a3ae-4392-8b70-cdd21b290c1b");
    }
}
