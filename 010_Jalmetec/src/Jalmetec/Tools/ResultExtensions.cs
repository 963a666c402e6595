using CSharpFunctionalExtensions;

namespace Jalmetec.Tools
{
    public static class ResultExtensions
    {
        public static Result<T> AsResult<T>(this T value)
        {
            return Result.Success(value);
        }
    }
}
