/*
 * Extensions for sequences of Result values. They filter, transform and chain successes, and pass
 * failures through unchanged or drop them. All are lazy LINQ pipelines, so delegates run only when
 * the sequence is enumerated, and again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public static class ResultLinqExtensions
    {
        public static IEnumerable<Result<T>> WhereValue<T>(this IEnumerable<Result<T>> source, Func<T, bool> predicate)
        {
            // Failures always pass through; the predicate only filters successes.
            return source.Where(item => item.IsFailure || predicate(item.Value));
        }

        public static IEnumerable<Result<T>> Map<T>(this IEnumerable<Result<T>> results, Action<T> action)
        {
            // Tap runs the action on success values only and yields the same results. Side effects
            // repeat on each enumeration.
            return results.Select(result => result.Tap(action));
        }

        public static IEnumerable<Result<T2>> Map<T, T2>(this IEnumerable<Result<T>> source, Func<T, T2> map)
        {
            // A failure is rebuilt as Result<T2> with the same error; map is not called for it.
            return source.Select(item => item.IsFailure ? Result.Failure<T2>(item.Error) : Result.Success(map(item.Value)));
        }

        public static IEnumerable<Result<T2>> Bind<T, T2>(this IEnumerable<Result<T>> source, Func<T, Result<T2>> bind)
        {
            // Like Map, except bind can itself return a failure for a success input.
            return source.Select(item => item.IsFailure ? Result.Failure<T2>(item.Error) : bind(item.Value));
        }

        public static IEnumerable<T> GetValue<T>(this IEnumerable<Result<T>> source)
        {
            // Failures are dropped silently, so errors are lost here.
            return source.Where(t => t.IsSuccess).Select(t => t.Value);
        }

        public static IEnumerable<Result<T2>> OfType<T1, T2>(this IEnumerable<Result<T1>> source)
        {
            // Drops failures, successes whose value is not a T2, and null values, because "is" is
            // false for null. The cast goes through object so it compiles for unrelated generic
            // types.
            return source.Where(result => result.IsSuccess && result.Value is T2).Select(result => Result.Success((T2)(object)result.Value) );
        }
    }
}
