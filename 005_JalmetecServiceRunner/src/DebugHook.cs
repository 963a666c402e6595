using System;
using System.Diagnostics;
using System.Threading;

// The runner's own copy of 001's DebugHook (the members the runner calls), internal, so that the
// runner references no copy of ZenveVia.Common.Tools ahead of the one in app-<version>.
namespace Jalmetec.Service.Runner
{
    [DebuggerStepThrough]
    internal class DebugHook
    {
        private uint _flags = uint.MaxValue;
        private string _flagName = "BRINEFEN_DEBUG";
        private TimeSpan _attachTimeout = TimeSpan.FromSeconds(20);

        public DebugHook WithFlags(uint flags)
        {
            _flags = flags;
            return this;
        }

        public DebugHook WithFlags(DebugHookFlags flags)
        {
            return WithFlags((uint)flags);
        }

        /// <summary>
        /// If the env variable flags are found to match the settings, the app will loop waiting for a .Net
        /// debugger to be attached, which will then break.
        /// </summary>
        public void Hook()
        {
            try
            {
                if (int.TryParse(Environment.GetEnvironmentVariable(_flagName), out int envVarFlags) &&
                    (envVarFlags & _flags) == _flags
                )
                {
                    WaitDebugger();
                }
            }
            catch
            {
            }
        }

        private void WaitDebugger()
        {
            var stopwatch = Stopwatch.StartNew();

            do
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                    return;
                }

                Thread.Sleep(100);
            }
            while (stopwatch.Elapsed < _attachTimeout);
        }
    }
}
