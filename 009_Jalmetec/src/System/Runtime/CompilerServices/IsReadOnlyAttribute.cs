/*
 * Silences missing-XML-comment warning 1591, then declares an empty internal attribute.
 */
#pragma warning disable 1591
namespace System.Runtime.CompilerServices
{
    using System;

    internal sealed class IsReadOnlyAttribute : Attribute
    {
    }
}
