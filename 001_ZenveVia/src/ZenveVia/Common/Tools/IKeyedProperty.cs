using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// A JSON value stored under the product key; setting null removes it.
    /// </summary>
    public interface IProperty<T> where T : class
    {
        Result<T> Get();
        Result Set(T value);
    }

    /// <summary>
    /// A family of JSON values under the product key, one per key.
    /// </summary>
    public interface IKeyedProperty<T> where T : class
    {
        Result<T> Get(string key);
        Result Set(string key, T value);
    }
}
