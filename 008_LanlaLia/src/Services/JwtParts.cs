/*
 * Holds one JWS as decoded header text, decoded payload text and the raw signature segment, fixed
 * at construction.
 */
namespace LanlaLia.Services
{
    public class JwtParts
    {
        public JwtParts(string header, string payload, string signature)
        {
            Header = header;
            Payload = payload;
            Signature = signature;
        }
        public string Header { get; }
        public string Payload { get; }
        public string Signature { get; }
    }
}
