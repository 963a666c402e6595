using System;
using System.Diagnostics;
using System.Threading;

namespace ZenveVia.Common.Tools
{
    [DebuggerStepThrough]
    public class DebugHook
    {
        /// <summary>
        /// All bits set by default means every bit must be present, so a negative value such as -1
        /// (all bits set) is needed unless flags are narrowed.
        /// </summary>
        private uint _flags = uint.MaxValue;
        private string _flagName = "BRINEFEN_DEBUG";
        private TimeSpan _attachTimeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Set the env variable name 
        /// </summary>
        /// <param name="flagName">The environment variable name to set (default "BRINEFEN_DEBUG")</param>
        /// <returns>The same DebugHook object for call chaining</returns>
        /// <exception cref="ArgumentNullException">If flagName is null</exception>
        public DebugHook WithName(string flagName)
        {
            _flagName = flagName ?? throw new ArgumentNullException(nameof(flagName));
            return this;
        }

        /// <summary>
        /// Set the decimal flags to compare to
        /// </summary>
        /// <param name="flags">The decimal representation of the flags to be compared</param>
        /// <returns>The same DebugHook object for call chaining</returns>
        public DebugHook WithFlags(uint flags)
        {
            _flags = flags;
            return this;
        }

        /// <summary>
        /// Set the DebugHook flags
        /// </summary>
        /// <param name="flags">The DebugHookFlags to be compared</param>
        /// <returns>The same DebugHook object for call chaining</returns>
        public DebugHook WithFlags(DebugHookFlags flags)
        {
            return WithFlags((uint)flags);
        }

        /// <summary>
        /// Set the DebugHook attach timeout
        /// </summary>
        /// <param name="attachTimeout">The TimeSpan to wait for debugger</param>
        /// <returns>The same DebugHook object for call chaining</returns>
        public DebugHook WithTimeout(TimeSpan attachTimeout)
        {
            _attachTimeout = attachTimeout;
            return this;
        }

        /// <summary>
        /// If the env variable flags are found to match the settings, the app will loop waiting for a .Net
        /// debugger to be attached, which will then break.
        /// </summary>
        public void Hook()
        {
            try
            {
                // The variable is parsed as a signed decimal int, so hexadecimal text or values
                // above int.MaxValue never match.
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

        /// <summary>
        /// Polls every 100 ms until a debugger is attached or the timeout passes, then continues
        /// normally.
        /// </summary>
        private void WaitDebugger()
        {
            var stopwatch = Stopwatch.StartNew();
            
            // The do-while makes at least one check even when the timeout is zero.
            do
            {
                if (Debugger.IsAttached)
                {
                    // This breaks inside this method, one frame below the caller of Hook.
                    Debugger.Break();
                    return;
                }

                Thread.Sleep(100);
            }
            while (stopwatch.Elapsed < _attachTimeout);
        }
    }
}
