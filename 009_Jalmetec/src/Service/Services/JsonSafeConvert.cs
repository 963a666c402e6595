using CSharpFunctionalExtensions;
using Newtonsoft.Json;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// JSON reading that reports a malformed text as a failed Result instead of throwing.
    /// </summary>
    public static class JsonSafeConvert
    {
        public static Result<T> SafeDeserialize<T>(string json)
        {
            return Result.Try(() => JsonConvert.DeserializeObject<T>(json), e => e.Message);
        }
    }
}
