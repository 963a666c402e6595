/*
 * Metadata stored as JSON in each .meta file: caller tags such as the ETag, a checksum of the
 * plain file, and an encryption flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public sealed class CachedItemMetaData
    {
        public Dictionary<string, string> Tags { get; set; }
        public string CheckSum { get; set; }
        public bool Encrypted { get; set; }
    }
}
