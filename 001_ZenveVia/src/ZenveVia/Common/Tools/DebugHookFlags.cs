using System;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Bits of the debug environment variable that DebugHook compares.
    /// </summary>
    [Flags]
    public enum DebugHookFlags : uint
    {
        BigService = 1
    }
}
