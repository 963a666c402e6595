/*
 * Holds a hash algorithm tag together with digest bytes, built from raw bytes or from hex or
 * Base64 text and serialized as camel-case JSON. Equality and hashing combine the algorithm with
 * ArrayComparer<byte> over the bytes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// 哈希(任意大小的数据的可唯一识别指纹)。
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public readonly struct Hash : IEquatable<Hash>
    {
        private readonly HashAlg _alg;
        
        /// <summary>
        /// The array passed in is stored without copying, so later changes by the caller show
        /// through Bytes and equality.
        /// </summary>
        private readonly byte[] _bytes;

        /// <summary>
        /// Json.NET rebuilds the struct through this constructor by matching the alg and bytes
        /// properties to its parameters.
        /// </summary>
        [JsonConstructor]
        public Hash(HashAlg alg, byte[] bytes)
        {
            _alg = alg;
            _bytes = bytes;
        }

        public HashAlg Alg => _alg;

        public IReadOnlyList<byte> Bytes => _bytes;

        public string ToBase16() => _bytes.ToBase16(false);

        public string ToBase64() => _bytes.ToBase64();

        public static Hash FromBase16(HashAlg alg, string base16) => new Hash(alg, HashUtils.ParseHex(base16));

        public static Hash FromBase64(HashAlg alg, string base64) => new Hash(alg, Convert.FromBase64String(base64));
        
        #region Equals

        public bool Equals(Hash other)
        {
            return _alg == other._alg && ArrayComparer<byte>.Instance.Equals(_bytes, other._bytes);
        }

        public override bool Equals(object obj)
        {
            return obj is Hash hash && Equals(hash);
        }

        public override int GetHashCode()
        {
            // Scaling the algorithm value before the XOR keeps equal bytes under different
            // algorithms from landing on the same code.
            return (int) _alg * 358801697
                   ^ ArrayComparer<byte>.Instance.GetHashCode(_bytes);
        }

        public static bool operator ==(Hash left, Hash right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Hash left, Hash right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
