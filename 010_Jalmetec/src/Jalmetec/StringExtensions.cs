namespace Jalmetec;

using System.Collections.Generic;
using ZenveVia.Common.Tools;

public static class StringExtensions
{
    public static string StringConcat(this IEnumerable<string> values)
    {
        return string.Concat(values);
    }

    public static bool DeleteFileSafe(this string filePath, ref string message)
    {
        return FileUtils.DeleteFileSafe(filePath, out message);
    }

    public static bool DeleteFileIfExistSafe(this string filePath, out string message)
    {
        return FileUtils.DeleteFileIfExistSafe(filePath, out message);
    }

    public static void MoveFile(this string sourceFileName, string destFileName)
    {
        FileUtils.MoveFile(sourceFileName, destFileName);
    }
}
