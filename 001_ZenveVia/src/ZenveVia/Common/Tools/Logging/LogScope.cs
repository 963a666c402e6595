using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Serilog.Context;

namespace ZenveVia.Common.Tools.Logging
{
    /// <summary>
    /// Names the events logged in this logical call flow (the Scope property) until the returned
    /// scope is disposed; an inner scope hides the outer one until it is disposed.
    /// </summary>
    public static class LogScope
    {
        private static int _counter;

        /// <summary>
        /// Without a name, the calling member's name is used.
        /// </summary>
        public static IDisposable Push([CallerMemberName] string name = null)
        {
            return LogContext.PushProperty("Scope", name);
        }

        /// <summary>
        /// With withId, a running number is added to the name, so concurrent runs of the same member
        /// can be told apart: "GetFileCacheStatus#12".
        /// </summary>
        public static IDisposable Push(bool withId, [CallerMemberName] string name = null)
        {
            return Push(withId ? $"{name}#{Interlocked.Increment(ref _counter)}" : name);
        }
    }
}
