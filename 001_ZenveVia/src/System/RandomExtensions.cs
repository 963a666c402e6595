/*
 * Scales a long, or the ticks of a TimeSpan, by a random factor from Random.NextDouble. The factor
 * either varies around 1 by a relative variance or lies between two bounds, and the product is
 * truncated toward zero when cast to long.
 */
using NullGuard;

namespace System
{
    [NullGuard(ValidationFlags.Arguments | ValidationFlags.NonPublic)]
    public static class RandomExtensions
    {
        public static long Variate(this long  @this, Random random, double variance)
        {
            // The factor lies in [1 - variance, 1 + variance), so 1000 with variance 0.2 gives 800
            // up to just under 1200.
            return (long)(@this * (1 + variance * (random.NextDouble() * 2 - 1)));
        }

        public static long Variate(this long @this, Random random, double leftBound, double rightBound)
        {
            // The factor lies in [leftBound, rightBound).
            return (long) (@this * (leftBound + (rightBound - leftBound) * random.NextDouble()));
        }

        public static TimeSpan Variate(this TimeSpan @this, Random random, double variance)
        {
            return new (Variate(@this.Ticks, random, variance));
        }
        
        public static TimeSpan Variate(this TimeSpan @this, Random random, double leftBound, double rightBound)
        {
            return new (Variate(@this.Ticks, random, leftBound, rightBound));
        }
    }
}
