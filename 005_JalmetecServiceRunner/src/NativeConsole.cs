using System;
using System.Runtime.InteropServices;

// The runner's own console for an interactive start, internal (see DebugHook.cs).
namespace Jalmetec.Service.Runner
{
    internal sealed class NativeConsole : IDisposable
    {
        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        public NativeConsole()
        {
            AllocConsole();
        }

        public void Dispose()
        {
            FreeConsole();
        }
    }
}
