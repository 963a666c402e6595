using System;
using System.Runtime.InteropServices;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// A console window for a program started without one, freed again on Dispose.
    /// </summary>
    public sealed class NativeConsole : IDisposable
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
