using CSharpFunctionalExtensions;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// Joins two results into one holding both values; the first failure is the one reported.
    /// </summary>
    public static class ResultMergeExtensions
    {
        public static Result<(T1, T2)> Merge<T1, T2>(this Result<T1> first, Result<T2> second)
        {
            return first.Bind(value1 => second.Map(value2 => (value1, value2)));
        }
    }
}
