using System.Diagnostics.CodeAnalysis;
using LanlaLia.Models;

namespace LanlaLia.Services
{
    public interface IJwtPayloadParser
    {
        bool TryParseJwtPayload(string jwtPayload, [NotNullWhen(true)] out EmbeddedJwtPayload? result);
    }
}
