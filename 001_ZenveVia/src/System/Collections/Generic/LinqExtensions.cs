namespace System.Collections.Generic;

/// <summary>
/// LINQ extensions.
/// </summary>
public static class LinqExtensions
{
    /// <summary>
    /// Converts a set of <typeparamref name="TItem"/> objects to a <see cref="SortedSet&lt;T&gt;"/>.
    /// </summary>
    /// <typeparam name="TItem">Sortable and comparable.</typeparam>
    /// <param name="source">A sequence of elements to project.</param>
    public static SortedSet<TItem> ToSortedSet<TItem>(this IEnumerable<TItem> source)
            where TItem : IComparable<TItem>
    {
        // Duplicates by CompareTo are kept once, for example {3,1,3} gives {1,3}.
        return new SortedSet<TItem>(source);
    }

    /// <summary>
    /// Converts a set of key/value pairs to a <see cref="SortedDictionary&lt;TKey, TValue&gt;"/>.
    /// </summary>
    /// <typeparam name="TKey">Sortable and comparable</typeparam>
    /// <param name="source">A sequence of key/value pairs to project.</param>
    public static SortedDictionary<TKey, TValue> ToSortedDictionary<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TKey : IComparable<TKey>
    {
        // Special case: This function operates on dictionaries already, so we will just convert from one type 
        // of dictionary to another, avoiding a lambda expression and ToDictionary(), since ToDictionary() creates 
        // a Dictionary, whereas the point of this function is to return a SortedDictionary.

        return source as SortedDictionary<TKey, TValue> ?? new SortedDictionary<TKey, TValue>(source);
    }
}
