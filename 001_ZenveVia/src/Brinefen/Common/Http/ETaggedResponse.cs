namespace Brinefen.Common.Http;

/// <summary>
/// Factory methods for the generic response type; New always marks the response as modified.
/// </summary>
public static class ETaggedResponse
{
    /// <summary>
    /// Create a new <see cref="ETaggedResponse&lt;T&gt;"/> instance with <see cref="ETaggedResponse&lt;T&gt;.Modified"/> set to true.
    /// </summary>
    /// <typeparam name="T">Value Type.</typeparam>
    /// <param name="eTag">Returned eTag.</param>
    /// <param name="value">Returned Value.</param>
    /// <returns><see cref="ETaggedResponse&lt;T&gt;"/> instance.</returns>
    public static ETaggedResponse<T> New<T>(string eTag, T value) => new(true, eTag, value);
}

public class ETaggedResponse<T>
{
    /// <summary>
    /// Indicates the response was modified.
    /// </summary>
    public bool Modified { get; }

    /// <summary>
    /// Null for the shared NotModified instance.
    /// </summary>
    public string? ETag { get; }

    /// <summary>
    /// May be null even when Modified is true if a null value was passed in.
    /// </summary>
    public T? Value { get; }

    /// <summary>
    /// Instantiate a new ETaggedResponse.
    /// </summary>
    /// <param name="modified">Whether the response was modified.</param>
    /// <param name="eTag">E-Tag for the response.</param>
    /// <param name="value">Response value.</param>
    public ETaggedResponse(bool modified, string? eTag, T? value)
    {
        Modified = modified;
        ETag = eTag;
        Value = value;
    }

    /// <summary>
    /// A single shared instance per T; it carries no ETag and the default value.
    /// </summary>
    public static readonly ETaggedResponse<T> NotModified = new(false, null, default);
}
