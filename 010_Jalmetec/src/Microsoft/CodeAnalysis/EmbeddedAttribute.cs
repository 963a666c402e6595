namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marker type only; it declares no members.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute { }
}
