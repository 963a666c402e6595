using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Serilog;
using Serilog.Events;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Runs code into a Result: an exception becomes a failure holding its message and is logged
    /// under the given name, as an error when isError is set and as a warning otherwise.
    /// </summary>
    public static class ResultExt
    {
        public static Result TryAction(Action action, bool isError, string name)
        {
            return Result.Try(action, LogException(isError, name));
        }

        public static Result<T> Try<T>(Func<T> func, bool isError, string name)
        {
            return Result.Try(func, LogException(isError, name));
        }

        public static Result Try(Func<Result> func, bool isError, string name)
        {
            return Result.Try(func, LogException(isError, name)).Bind(result => result);
        }

        public static Result<T> Try<T>(Func<Result<T>> func, bool isError, string name)
        {
            return Result.Try(func, LogException(isError, name)).Bind(result => result);
        }

        public static Task<Result> TryAsync(Func<Task> func, bool isError, string name)
        {
            return Result.Try(func, LogException(isError, name));
        }

        public static Task<Result<T>> TryAsync<T>(Func<Task<T>> func, bool isError, string name)
        {
            return Result.Try(func, LogException(isError, name));
        }

        /// <summary>
        /// Error handlers for Result.Try that log and hand back the exception's message.
        /// </summary>
        public static Func<Exception, string> LogError(string name) => LogException(true, name);

        public static Func<Exception, string> LogWarning(string name) => LogException(false, name);

        public static Result<T> Cast<TSource, T>(Result<TSource> result) where T : TSource
        {
            return result.Map(value => (T)value);
        }

        /// <summary>
        /// A successful null becomes a failure.
        /// </summary>
        public static Result<T> Cast<T>(Result<T?> result) where T : struct
        {
            return result.Bind(value => value.HasValue
                ? Result.Success(value.Value)
                : Result.Failure<T>("value is missing"));
        }

        /// <summary>
        /// Puts message in front of the error: "Can't read: file not found".
        /// </summary>
        public static Result MapError(this Result result, string message)
        {
            return result.MapError(error => message + ": " + error);
        }

        public static Result<T> MapError<T>(this Result<T> result, string message)
        {
            return result.MapError(error => message + ": " + error);
        }

        public static Result<T> OnFailureLog<T>(this Result<T> result, ILogger logger, LogEventLevel level)
        {
            return result.TapError(error => logger.Write(level, "{error}", error));
        }

        private static Func<Exception, string> LogException(bool isError, string name)
        {
            return exception =>
            {
                Log.Write(isError ? LogEventLevel.Error : LogEventLevel.Warning, exception, "Error in {name}", name);
                return exception.Message;
            };
        }
    }
}
