/*
 * Reads installer parameters from the payload of a compact JWS in two passes. The JSON is first
 * read as the base contract only to get its version number, then read again as the type for that
 * version and copied into a single EmbeddedJwtPayload. Any failure, from a wrong segment count to
 * malformed base64url or JSON, ends as a false return, with the exception logged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Jalmetec.Contracts.Models;
using LanlaLia.Models;
using Newtonsoft.Json;
using Serilog;

namespace LanlaLia.Services
{
    public class JwtPayloadParser : IJwtPayloadParser
    {
        public bool TryParseJwtPayload(string jwtPayload, [NotNullWhen(true)] out EmbeddedJwtPayload? result)
        {
            result = null;

            // Blank input returns false without logging, unlike the failures caught below.
            if (string.IsNullOrWhiteSpace(jwtPayload))
            {
                return false;
            }

            try
            {
                var jwtParts = JwtEncoder.DecodeJws(jwtPayload);
                var jsonContent = jwtParts.Payload;

                var baseContract = JsonConvert.DeserializeObject<EmbeddedInstallerParamsBase>(jsonContent);
                // A JSON literal null deserializes to null and counts as failure.
                return baseContract != null && GetParamsFromDerivedPayloadType(jsonContent, baseContract.Version, out result);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while trying to extract JSON params.");
            }

            return false;
        }
        private bool GetParamsFromDerivedPayloadType(string jsonContent, int version,
            [NotNullWhen(true)] out EmbeddedJwtPayload? result)
        {
            result = null;

            // Version 0 carries a policy id and version 1 a folder id; in both, ApiKey comes from
            // the Install section's Shop value. Any other version, or a missing Install section,
            // returns false.
            switch (version)
            {
                case 0:
                    var v0 = JsonConvert.DeserializeObject<EmbeddedInstallerParamsV0>(jsonContent);
                    if (v0?.Install != null)
                    {
                        result = new EmbeddedJwtPayload
                        {
                            Version = version,
                            ApiKey = v0.Install.Shop,
                            PolicyId = v0.Install.PolicyId,
                            CustomerId = v0.Install.CustomerId,
                        };
                        return true;
                    }
                    break;
                case 1:
                    var v1 = JsonConvert.DeserializeObject<EmbeddedInstallerParamsV1>(jsonContent);
                    if (v1?.Install != null)
                    {
                        result = new EmbeddedJwtPayload
                        {
                            Version = version,
                            ApiKey = v1.Install.Shop,
                            FolderId = v1.Install.FolderId,
                            CustomerId = v1.Install.CustomerId,
                        };
                        return true;
                    }
                    break;
            }

            return false;
        }
    }
}
