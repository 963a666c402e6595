/*
 * Compares the MD5 digest of a file or a byte array against an expected hex string.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ZenveVia.Common.Tools
{
    internal static class Md5FileHashChecker
    {
        public static bool Check(string path, string md5Hash)
        {
            try
            {
                // The expected hash is lower-cased, so the comparison ignores case. A null hash, a
                // missing file or any read error is logged and returns false instead of throwing.
                return GetMd5Str(path) == md5Hash.ToLowerInvariant();
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Error while comparing hash");
                return false;
            }
        }

        public static bool Check(byte[] fileBytes, string md5Hash)
        {
            try
            {
                return GetMd5Str(fileBytes) == md5Hash.ToLowerInvariant();
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Error while comparing hash");
                return false;
            }
        }

        private static string GetMd5Str(string path) {
            using (var md5 = MD5.Create()) 
            {
                using (var stream = File.OpenRead(path))
                {
                    // BitConverter gives dash-separated uppercase pairs; for bytes AB 01 it gives
                    // "AB-01", which becomes "ab01".
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }            
            }
        }

        private static string GetMd5Str(byte[] fileBytes)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(fileBytes)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
