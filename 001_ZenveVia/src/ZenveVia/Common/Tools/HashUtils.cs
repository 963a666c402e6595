/*
 * Computes digests of files, streams and byte arrays and checks data against an expected digest.
 * Generic overloads construct the algorithm type directly; overloads taking a name go through
 * HashAlgorithm.Create and give an empty array for an unknown name. Verification runs hex string
 * to bytes through TryParseHex, infers the algorithm from the digest length, then hashes the data
 * and compares byte by byte; any step failing yields false. Hex input accepts upper- and lowercase
 * digits with no prefix or separators.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Serilog;

namespace ZenveVia.Common.Tools
{
	public static class HashUtils
	{
		public static byte[] ComputeHash<TAlg>(string path) where TAlg : HashAlgorithm, new()
		{
			using (var stream = File.OpenRead(path))
			{
				return ComputeHash<TAlg>(stream);
			}
		}

		public static byte[] ComputeHash<TAlg>(Stream stream) where TAlg : HashAlgorithm, new()
		{
			var alg = new TAlg();

			try
			{
				return alg.ComputeHash(stream);
			}
			finally
			{
				alg?.Dispose();
			}
		}

		public static byte[] ComputeHash<TAlg>(byte[] bytes) where TAlg : HashAlgorithm, new()
		{
			var alg = new TAlg();

			try
			{
				return alg.ComputeHash(bytes);
			}
			finally
			{
				alg?.Dispose();
			}
		}

		public static byte[] ComputeHash(string path, string hashName)
		{
			using (var stream = File.OpenRead(path))
			{
				return ComputeHash(stream, hashName);
			}
		}

		public static byte[] ComputeHash(Stream stream, string hashName)
		{
			using (var alg = HashAlgorithm.Create(hashName))
			{
				// An unknown name makes Create return null, and the result is an empty array
				// rather than an exception.
				return alg?.ComputeHash(stream) ?? Array.Empty<byte>();
			}
		}

		public static byte[] ComputeHash(byte[] bytes, string hashName)
		{
			using (var alg = HashAlgorithm.Create(hashName))
			{
				return alg?.ComputeHash(bytes) ?? Array.Empty<byte>();
			}
		}

		public static bool VerifyHash(byte[] input, string hashHex)
		{
			return TryParseHex(hashHex, out var hashBytes) && VerifyHash(input, hashBytes);
		}

		public static bool VerifyHash(Stream input, string hashHex)
		{
			return TryParseHex(hashHex, out var hashBytes) && VerifyHash(input, hashBytes);
		}

		public static bool VerifyHash(byte[] input, byte[] hash)
		{
			// The byte length picks the algorithm: 32 bytes = 256 bits = SHA256; a length with no
			// match, e.g. 28 bytes, returns false without hashing.
			return TryGuessHashAlg(hash.Length, out string algName) && VerifyHash(input, hash, algName);
		}

		public static bool VerifyHash(Stream input, byte[] hash)
		{
			return TryGuessHashAlg(hash.Length, out string algName) && VerifyHash(input, hash, algName);
		}

		public static bool VerifyHash(byte[] input, byte[] hash, string algName)
		{
			if (input == null)
			{
				throw new ArgumentNullException(nameof(input));
			}

			if (hash == null)
			{
				throw new ArgumentNullException(nameof(hash));
			}

			if (algName == null)
			{
				throw new ArgumentNullException(nameof(algName));
			}

			try
			{
				// Errors while hashing are logged and reported as a mismatch, while null arguments
				// throw before this point.
				return ComputeHash(input, algName).SequenceEqual(hash);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Error while comparing hash");
				return false;
			}
		}

		public static bool VerifyHash(Stream input, byte[] hash, string algName)
		{
			if (input == null)
			{
				throw new ArgumentNullException(nameof(input));
			}

			if (hash == null)
			{
				throw new ArgumentNullException(nameof(hash));
			}

			if (algName == null)
			{
				throw new ArgumentNullException(nameof(algName));
			}

			try
			{
				// The stream is read from its current position to the end and is not rewound.
				return ComputeHash(input, algName).SequenceEqual(hash);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Error while comparing hash");
				return false;
			}
		}

		public static byte[] ParseHex(string hex)
		{
			if (!TryParseHex(hex, out var bytes))
			{
				throw new FormatException();
			}

			return bytes;
		}

		public static bool TryParseHex(string hex, [NotNullWhen(true)] out byte[] bytes)
		{
			bytes = null;

			// Null or odd length fails; an empty string succeeds with zero bytes.
			if (hex == null || (hex.Length % 2) == 1)
			{
				return false;
			}

			var workingBytes = new byte[hex.Length / 2];

			for (int i = 0; i < workingBytes.Length; i++)
			{
				// Two characters form one byte, high nibble first: "3F" gives (3 << 4) | 15 = 63.
				if (TryParseHexDigit(hex[i * 2], out byte high) && TryParseHexDigit(hex[(i * 2) + 1], out byte low))
				{
					workingBytes[i] = (byte)((high << 4) | low);
				}
				else
				{
					return false;
				}
			}

			// bytes is set only after every pair parses, so any failure leaves it null.
			bytes = workingBytes;

			return true;
		}

		// https://stackoverflow.com/a/39692439
		private static bool TryGuessHashAlg(int length, [NotNullWhen(true)] out string algName)
		{
			// The digest size in bits picks the type: 16 bytes give 128 (MD5), 20 give 160 (SHA1),
			// 48 give 384 (SHA384), 64 give 512 (SHA512).
			Type algType = (length * 8) switch
			{
				128 => typeof(MD5),
				160 => typeof(SHA1),
				256 => typeof(SHA256),
				384 => typeof(SHA384),
				512 => typeof(SHA512),
				_ => null
			};

			// The full type name, such as System.Security.Cryptography.SHA256, is the form
			// HashAlgorithm.Create accepts.
			algName = algType?.FullName;

			return algName != null;
		}

		/// <summary>
		/// Any character outside 0-9, A-F and a-f, such as a space or 'g', fails and sets x to 0.
		/// </summary>
		internal static bool TryParseHexDigit(char c, out byte x)
		{
			if (c is >= '0' and <= '9')
			{
				x = (byte)(c - '0');
				return true;
			}
			if (c is >= 'A' and <= 'F')
			{
				x = (byte)(c - 'A' + 10);
				return true;
			}
			if (c is >= 'a' and <= 'f')
			{
				x = (byte)(c - 'a' + 10);
				return true;
			}

			x = 0;
			return false;
		}
	}
}
