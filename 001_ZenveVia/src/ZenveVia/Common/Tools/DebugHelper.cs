/*
 * IfDebug returns the debug value only when IsDebug is true, and IsDebugConst fixes IsDebug to
 * false.
 */
namespace ZenveVia.Common.Tools
{
    public static class DebugHelper
    {
        internal const bool IsDebugConst = false;

        public static readonly bool IsDebug = IsDebugConst;

        public static T IfDebug<T>(this T prodVal, T debugVal)
        {
            return IsDebug ? debugVal : prodVal;
        }
    }
}
