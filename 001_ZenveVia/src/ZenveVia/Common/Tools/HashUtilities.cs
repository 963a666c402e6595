/*
 * Computes hashes of files, streams and byte arrays, and checks byte arrays against an expected
 * hash. Verification turns a hex string into bytes with TryParseHex, picks an algorithm from the
 * byte count with GuessHashAlg, and then compares the hashes inside Result.Try, so exceptions
 * thrown while hashing become a failed Result. Each hashing call creates its own HashAlgorithm
 * instance and disposes it after a single use.
 */
namespace ZenveVia.Common.Tools;

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using CSharpFunctionalExtensions;

using Brinefen.Common.Tools;

public static class HashUtilities
{
    public static byte[]? ComputeHash<TAlg>(string path)
                where TAlg : HashAlgorithm, new()
    {
        // Opens the file read-only and disposes it once the hash is computed.
        using var fileStream = File.OpenRead(path);
        return ComputeHash<TAlg>(fileStream);
    }

    public static byte[]? ComputeHash<TAlg>(Stream stream)
                where TAlg : HashAlgorithm, new()
    {
        // The hash covers the stream from its current position to its end, and the stream is left
        // open for the caller.
        using var alg = new TAlg();
        return alg.ComputeHash(stream);
    }

    public static byte[]? ComputeHash<TAlg>(byte[] bytes)
                where TAlg : HashAlgorithm, new()
    {
        using var alg = new TAlg();
        return alg.ComputeHash(bytes);
    }

    public static byte[]? ComputeHash(string path, HashingAlgorithm hasher)
    {
        using var fileStream = File.OpenRead(path);
        return ComputeHash(fileStream, hasher);
    }

    public static byte[]? ComputeHash(Stream stream, HashingAlgorithm hasher)
    {
        // The enum value picks the algorithm through CreateHashAlgorithm, which throws
        // ArgumentException for anything outside the five supported values.
        using var alg = hasher.CreateHashAlgorithm();
        return alg.ComputeHash(stream);
    }

    public static byte[]? ComputeHash(byte[] bytes, HashingAlgorithm hasher)
    {
        using var alg = hasher.CreateHashAlgorithm();
        return alg.ComputeHash(bytes);
    }

#region Verify

    public static Result VerifyHash(byte[] input, string hashHex)
    {
        // A 64-char hex string parses to 32 bytes, which means 256 bits and so SHA256; an
        // odd-length or non-hex string fails here.
        var expectedHash = ParseHex(hashHex);
        if (expectedHash != null)
        {
            return VerifyHash(input, expectedHash);
        }

        return Result.Failure($"Failed to parse hex input string to hex values.");
    }

    public static Result VerifyHash(byte[] input, byte[] expectedHash)
    {
        // Any byte count other than 16, 20, 32, 48 or 64 has no matching algorithm and ends in a
        // failed Result.
        var alg = GuessHashAlg(expectedHash.Length);
        if (alg != null)
        {
            return VerifyHash(input, expectedHash, alg);
        }

        return Result.Failure($"Unable to infer hash algorithm from hash length: {expectedHash.Length}");
    }

    public static Result VerifyHash(byte[] input, byte[] expectedHash, HashingAlgorithm? hasher)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        if (expectedHash == null)
        {
            throw new ArgumentNullException(nameof(expectedHash));
        }

        if (hasher == null)
        {
            throw new ArgumentNullException(nameof(hasher));
        }

        // Result.Try turns any exception thrown while hashing into a failure. A successful run
        // yields the inner Result, which is the outcome of a byte-by-byte comparison.
        var hashCheck = Result.Try(() =>
        {
            var calculatedHash = ComputeHash(input, hasher.Value);

            if (!calculatedHash.SequenceEqual(expectedHash))
            {
                // The mismatch message shows both hashes through ToBase64, not in the hex form the
                // caller may have supplied.
                return Result.Failure($"Calculated hash does not match '{calculatedHash.ToBase64()}', expected '{expectedHash.ToBase64()}'");
            }

            return Result.Success();
        });

        // An exception failure is returned as it is; otherwise the inner success or mismatch
        // failure is unwrapped and returned.
        if (hashCheck.IsFailure)
        {
            return hashCheck;
        }

        return hashCheck.Value;
    }

    public static byte[]? ParseHex(string hex)
    {
        if (!TryParseHex(hex, out var bytes))
        {
            // here null is used to indicate that no hex could be parsed from the input.
            return null;
        }

        return bytes;
    }

    public static bool TryParseHex(string? hex, [NotNullWhen(true)] out byte[]? bytes)
    {
        bytes = null;
        // Odd lengths fail because every byte needs two digits. An empty string passes and gives
        // an empty array, and a "0x" prefix fails because x is not a hex digit.
        if (hex == null || hex.Length % 2 == 1)
        {
            return false;
        }

        var parsed = new byte[hex.Length / 2];
        for (var i = 0; i < parsed.Length; i++)
        {
            if (!TryParseHexDigit(hex[2 * i], out var high) || !TryParseHexDigit(hex[2 * i + 1], out var low))
            {
                return false;
            }

            // The first char is the high nibble: "1F" gives (1 << 4) | 15 = 0x1F.
            parsed[i] = (byte)((high << 4) | low);
        }

        bytes = parsed;
        return true;
    }

    /// <summary>
    /// Try to guess the hash algorithm from the size of the hash.
    /// </summary>
    /// <param name="length">Hash size.</param>
    public static HashingAlgorithm? GuessHashAlg(int length)
        {
            // Converts the byte count to bits, so 20 bytes gives 160 bits and therefore SHA1.
            return (length * 8) switch
            {
                128 => HashingAlgorithm.MD5,
                160 => HashingAlgorithm.SHA1,
                256 => HashingAlgorithm.SHA256,
                384 => HashingAlgorithm.SHA384,
                512 => HashingAlgorithm.SHA512,
                _ => null,
            };
        }

        /// <summary>
        /// Create a hash alg instance for the given type. 
        /// </summary>
        /// <param name="algorithmType">Hash algorithm type.</param>
        /// <returns>HashAlgorithm object.</returns>
        /// <exception cref="ArgumentException">If the given alg type is not 
        /// supported.</exception>
    public static HashAlgorithm CreateHashAlgorithm(this HashingAlgorithm algorithmType) => algorithmType switch
    {
        HashingAlgorithm.MD5 => MD5.Create(),
        HashingAlgorithm.SHA1 => SHA1.Create(),
        HashingAlgorithm.SHA256 => SHA256.Create(),
        HashingAlgorithm.SHA384 => SHA384.Create(),
        HashingAlgorithm.SHA512 => SHA512.Create(),
        _ => throw new ArgumentException($"Unsupported hash algorithm type: {algorithmType}", nameof(algorithmType)),
    };

    private static bool TryGuessHashAlg(int length, [NotNullWhen(true)] out HashingAlgorithm? algType)
    {
        // The out value is non-null exactly when GuessHashAlg recognises the length.
        algType = GuessHashAlg(length);
        return algType != null;
    }

#endregion
    internal static bool TryParseHexDigit(char c, out byte x)
    {
        // Upper and lower case letters map alike, and any other char sets x to 0 and returns
        // false.
        switch (c)
        {
            case '0': x = 0; return true;
            case '1': x = 1; return true;
            case '2': x = 2; return true;
            case '3': x = 3; return true;
            case '4': x = 4; return true;
            case '5': x = 5; return true;
            case '6': x = 6; return true;
            case '7': x = 7; return true;
            case '8': x = 8; return true;
            case '9': x = 9; return true;
            case 'A':
            case 'a':
            x = 10; return true;
            case 'B':
            case 'b':
            x = 11; return true;
            case 'C':
            case 'c':
            x = 12; return true;
            case 'D':
            case 'd':
            x = 13; return true;
            case 'E':
            case 'e':
            x = 14; return true;
            case 'F':
            case 'f':
            x = 15; return true;
            default:
            x = 0; return false;
        }
    }
}
