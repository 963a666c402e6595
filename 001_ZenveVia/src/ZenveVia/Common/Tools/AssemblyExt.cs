using System;
using System.Reflection;

namespace ZenveVia.Common.Tools
{
    public static class AssemblyExt
    {
        public static string GetAssemblyVersion(this Type type)
        {
            return GetVersion(type.Assembly);
        }

        public static string GetVersion(this Assembly assembly)
        {
            return assembly.GetName().Version.ToString(3);
        }

    }
}
