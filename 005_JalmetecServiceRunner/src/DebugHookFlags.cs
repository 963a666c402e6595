using System;

// The runner's own copy of the DebugHookFlags value it uses, internal (see DebugHook.cs).
namespace Jalmetec.Service.Runner
{
    [Flags]
    internal enum DebugHookFlags : uint
    {
        BigService = 1,
    }
}
