/*
 * Names hash algorithms; the converter attribute makes Newtonsoft.Json write and read each value
 * as its name string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brinefen.Common.Tools
{

    [JsonConverter(typeof(StringEnumConverter))]
    public enum HashingAlgorithm
    {
        CRC32,
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }
}
