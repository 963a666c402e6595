/*
 * Computes and verifies hashes by forwarding to HashUtils. File access goes through IFilesService,
 * so the path overload can read from whatever store that service opens.
 */
using System.IO;
using System.Security.Cryptography;
using Jalmetec.Tools;

namespace ZenveVia.Common.Tools
{
    public class HashService : IHashService
    {
        private readonly IFilesService _filesService;

        public HashService(IFilesService filesService)
        {
            _filesService = filesService;
        }

        /// <summary>
        /// Opens the file through the files service and disposes that stream once the hash is
        /// computed.
        /// </summary>
        public byte[] ComputeHash(string path, string hashName)
        {
            using (var stream = _filesService.OpenRead(path))
            {
                return ComputeHash(stream, hashName);
            }
        }

        /// <summary>
        /// Does not dispose the stream; the caller keeps ownership.
        /// </summary>
        public byte[] ComputeHash(Stream stream, string hashName)
        {
            return HashUtils.ComputeHash(stream, hashName);
        }

        public bool VerifyHash(byte[] bytes, string hashHex)
        {
            return HashUtils.VerifyHash(bytes, hashHex);
        }

        public bool VerifyHash(Stream stream, string hashHex)
        {
            return HashUtils.VerifyHash(stream, hashHex);
        }
    }
}
