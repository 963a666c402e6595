/*
 * Version-independent installer parameters read from a JWS payload; ids absent in that version's
 * parameters stay null.
 */
namespace LanlaLia.Models
{
    public class EmbeddedJwtPayload
    {
        public int Version { get; set; }

        public string? ApiKey { get; set; }

        public int? CustomerId { get; set; }

        public int? FolderId { get; set; }

        public int? PolicyId { get; set; }
    }
}
