using System;
using System.Net.Http;
using System.Runtime.Serialization;

namespace ZenveVia.Common.Tools.PersistentWebCall
{
    /// <summary>
    /// Serializable record of a web request that can be stored and sent again.
    /// </summary>
    [DataContract]
    public class WebCall
    {
        [DataMember(Name = "url")]
        public string Url { get; private set; }
        [DataMember(Name = "method")]
        public HttpMethod Method { get; private set; }
        [DataMember(Name = "json")]
        public string Json { get; private set; }
        /// <summary>
        /// Identifies one logical call; a new one is generated unless passed to the internal
        /// constructor.
        /// </summary>
        [DataMember(Name = "key")]
        public Guid Key { get; private set; }
        [DataMember(Name = "timesTried")]
        public int TimesTried { get; private set; }

        internal WebCall(string url, HttpMethod method, string json, int timesTried) : this(url, method, json, timesTried, Guid.NewGuid())
        {
        }

        internal WebCall(string url, HttpMethod method, string json, int timesTried, Guid key)
        {
            Url = url;
            Method = method;
            Json = json;
            TimesTried = timesTried;
            Key = key;
        }

        public WebCall(string url, HttpMethod method, string json) : this(url, method, json, 0)
        {
        }

        /// <summary>
        /// Returns a copy with the count raised by one rather than changing the original. The copy
        /// keeps the original's Key, so it stays the same logical call.
        /// </summary>
        public static WebCall IncreaseTimesTried(WebCall webCall)
        {
            return new WebCall(webCall.Url, webCall.Method, webCall.Json, webCall.TimesTried + 1, webCall.Key);
        }
    }
}
