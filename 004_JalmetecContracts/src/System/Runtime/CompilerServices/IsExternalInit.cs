namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets init accessors compile for net48; marker type only.
    /// </summary>
    internal static class IsExternalInit { }
}
