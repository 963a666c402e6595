namespace ZenveVia.Common.Tools.Services.EncryptionService;

/// <summary>
/// The same info and keySize always give the same key on one machine, so a distinct info string
/// keeps the keys for different purposes separate.
/// </summary>
public interface IEncryptionSecretManager
{
    /// <summary>
    /// Derives a key by using HKDF-SHA256 as defined on RFC 5869: https://datatracker.ietf.org/doc/html/rfc5869
    /// </summary>
    /// <param name="info">Purpose for the key for additional context</param>
    /// <param name="keySize">Length of the returned key (Default: 32)</param>
    byte[] DeriveMasterKeyFromHkdf(string info, int keySize = 32);
}
