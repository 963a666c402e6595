/*
 * Builds a one-line message from an exception and at most ten nested inner exceptions, joined by "
 * ---> ", with no stack traces.
 */
using NullGuard;

namespace System
{
    [NullGuard(ValidationFlags.Arguments | ValidationFlags.NonPublic)]
    public static class ExceptionUtils
    {
        public static string ToStringWithoutStack(this Exception exception)
        {
            var msg = exception.Message;
            // The counter is checked only while an inner exception exists, so at most eleven
            // messages are joined.
            for (var i = 0; exception.InnerException != null && i++ < 10; exception = exception.InnerException)
                msg += " ---> " + exception.InnerException.Message;
            return msg;
        }
    }
}
