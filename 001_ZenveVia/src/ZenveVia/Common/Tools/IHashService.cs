using System.IO;

namespace ZenveVia.Common.Tools
{
    public interface IHashService
    {
        byte[] ComputeHash(string path, string hashName);
        byte[] ComputeHash(Stream stream, string hashName);
        bool VerifyHash(byte[] bytes, string hashHex);
        bool VerifyHash(Stream stream, string hashHex);
    }
}
