using System;
using System.IO;

namespace ZenveVia.Common.Tools
{
    public interface IPathUtils
    {
        string GetDataFolderPath();
    }

    /// <summary>
    /// Paths under the product folder in CommonApplicationData, e.g. "C:\ProgramData\Jalmetec".
    /// </summary>
    public class PathUtils : IPathUtils
    {
        /// <summary>
        /// Leading separators are dropped, so "\Images\logo.png" and "Images\logo.png" give the same
        /// path.
        /// </summary>
        public static string ToProgramDataPath(string relativePath)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                ProductNameProvider.Instanse.MainName,
                relativePath.TrimStart('\\', '/'));
        }

        public string GetDataFolderPath()
        {
            return ToProgramDataPath("data");
        }
    }
}
