using System;

namespace LanlaLia.Services
{
    public static class JwtEncoder
    {
        public static JwtParts DecodeJws(string jwsCompact)
        {
            if (string.IsNullOrWhiteSpace(jwsCompact))
            {
                throw new ArgumentNullException(nameof(jwsCompact));
            }
            var split = jwsCompact.Split('.');

            if (split.Length != 3)
            {
                throw new NotSupportedException("Supported only 3-part JWS Compact form");
            }

            // Decodes the segments.
            var headerString = Base64UrlEncoder.Decode(split[0]);
            var payloadString = Base64UrlEncoder.Decode(split[1]);
            var signatureString = Base64UrlEncoder.Decode(split[2]);

            return new JwtParts(headerString, payloadString, signatureString);
        }

        public static string EncodeJws(JwtParts parts)
        {
            var header = Base64UrlEncoder.Encode(parts.Header);
            var payload = Base64UrlEncoder.Encode(parts.Payload);
            var signature = Base64UrlEncoder.Encode(parts.Signature);

            return $"{header}.{payload}.{signature}";
        }
    }
}
