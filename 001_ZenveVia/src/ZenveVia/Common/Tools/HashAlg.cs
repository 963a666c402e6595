namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// The algorithm a Hash was made with: those HashUtils tells apart by digest length.
    /// </summary>
    public enum HashAlg
    {
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }
}
