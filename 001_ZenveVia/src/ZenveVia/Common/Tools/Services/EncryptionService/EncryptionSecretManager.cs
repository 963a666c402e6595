/*
 * Derives purpose-specific keys from one machine-wide master key kept under the common application
 * data folder. On first use the key file is created with 32 random bytes, protected by Windows
 * DPAPI at local-machine scope; later calls read and unprotect it. The master key then goes
 * through HKDF extract and expand with HMAC-SHA256, so the same key file, salt and info string
 * always yield the same bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Jalmetec.Tools;

namespace ZenveVia.Common.Tools.Services.EncryptionService;

public class EncryptionSecretManager(IFilesService filesService) : IEncryptionSecretManager
{
    private readonly string _cryptoKeyPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Brinefen",
        "encryption"
    );

    private readonly string _cryptoKeyFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Brinefen",
        "encryption",
        "key.dat"
    );
    /// <summary>
    /// Serves as both the HKDF salt and the DPAPI entropy, so changing it changes every derived key
    /// and stops an existing key file from unprotecting.
    /// </summary>
    private byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
    private readonly object _keyLock = new();

    /// <summary>
    /// Derives a key by using HKDF-SHA256 as defined on RFC 5869: https://datatracker.ietf.org/doc/html/rfc5869
    /// </summary>
    /// <param name="info">Purpose for the key for additional context</param>
    /// <param name="keySize">Length of the returned key (Default: 32)</param>
    public byte[] DeriveMasterKeyFromHkdf(string info, int keySize = 32)
    {
        var unsafeMasterKey = GetKey();
        
        using var hmac = new HMACSHA256(salt);
        var prk = hmac.ComputeHash(unsafeMasterKey);
        return Expand(prk, info, keySize);
    }

    /// <summary>
    /// The lock covers only the check-and-create step, so two first callers on this instance do not
    /// both write a key.
    /// </summary>
    private byte[] GetKey()
    {
        lock (_keyLock)
        {
            if (!filesService.FileExists(_cryptoKeyFile).Value)
                CreateCryptoKeyFile();
        }
        
        return DecryptBytes(filesService.ReadAllBytes(_cryptoKeyFile));
    }

    private void CreateCryptoKeyFile()
    {
        using var aes = Aes.Create();
        // Aes defaults to a 256-bit key, so the master key is 32 random bytes.
        aes.GenerateKey();
        var cryptoKey = aes.Key;
    
        filesService.CreateDirectory(_cryptoKeyPath);
        filesService.WriteAllBytes(_cryptoKeyFile, EncryptBytes(cryptoKey));
    }
    
    /// <summary>
    /// Builds the output from blocks T(n) = HMAC(prk, T(n-1) + info + n), each 32 bytes; for
    /// outputLength 40, block one fills bytes 0-31 and block two bytes 32-39.
    /// </summary>
    private static byte[] Expand(byte[] prk, string info, int outputLength)
    {
        var result = new byte[outputLength];
        var previousHash = Array.Empty<byte>();
        var bytesRemaining = 0;
        using (var hmac = new HMACSHA256(prk))
        {
            byte counter = 1;

            while (bytesRemaining < outputLength)
            {
                // Resets the HMAC so each block hashes only its own inputs; on the first pass
                // previousHash is empty.
                hmac.Initialize();
                hmac.TransformBlock(previousHash, 0, previousHash.Length, null, 0);
                hmac.TransformBlock(Encoding.UTF8.GetBytes(info), 0, info.Length, null, 0);
                hmac.TransformFinalBlock([counter], 0, 1);
                previousHash = hmac.Hash;

                var bytesToCopy = Math.Min(previousHash.Length, outputLength - bytesRemaining);
                Array.Copy(previousHash, 0, result, bytesRemaining, bytesToCopy);
                bytesRemaining += bytesToCopy;
                counter++;
            }

            return result;
        }
    }
    
    private byte[] EncryptBytes(byte[] data)
    {
        return ProtectedData.Protect(data, salt, DataProtectionScope.LocalMachine);
    }
    
    private byte[] DecryptBytes(byte[] encryptedData)
    {
        return ProtectedData.Unprotect(encryptedData, salt, DataProtectionScope.LocalMachine);
    }
}
