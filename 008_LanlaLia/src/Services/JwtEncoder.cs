/*
 * Splits a compact JWS into its three dot-separated segments, with header and payload decoded to
 * text, and joins JwtParts back into that form. Blank input, any other segment count, or a header
 * or payload that is not valid base64url throws.
 */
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

            // 'a.b' and 'a.b.c.d' both fail here.
            if (split.Length != 3)
            {
                throw new NotSupportedException("Supported only 3-part JWS Compact form");
            }

            // Decodes the header and payload; the signature is binary, not text, so it stays in its
            // base64url form.
            var headerString = Base64UrlEncoder.Decode(split[0]);
            var payloadString = Base64UrlEncoder.Decode(split[1]);
            var signatureString = split[2];

            return new JwtParts(headerString, payloadString, signatureString);
        }

        public static string EncodeJws(JwtParts parts)
        {
            var header = Base64UrlEncoder.Encode(parts.Header);
            var payload = Base64UrlEncoder.Encode(parts.Payload);
            var signature = parts.Signature;

            // The signature is copied unchanged, so it must already be base64url text.
            return $"{header}.{payload}.{signature}";
        }
    }
}
