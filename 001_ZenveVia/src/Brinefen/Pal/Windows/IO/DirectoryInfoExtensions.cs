using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Brinefen.Pal.Windows.IO
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Entries matching searchPattern (all when null), with recursive also those of every
        /// subdirectory. A directory that cannot be listed gives one failure item and the walk goes
        /// on with the others.
        /// </summary>
        public static IEnumerable<Result<IFileSystemInfo>> TryEnumerateFileSystemInfos(this IDirectoryInfo directory,
            string searchPattern, bool recursive)
        {
            var pending = new Stack<IDirectoryInfo>();
            pending.Push(directory);

            while (pending.Count > 0)
            {
                var current = pending.Pop();

                foreach (var entry in TryList(current, searchPattern ?? "*"))
                    yield return entry;

                if (!recursive)
                    continue;

                foreach (var entry in TryList(current, "*"))
                {
                    if (entry.IsSuccess && entry.Value is IDirectoryInfo subdirectory)
                        pending.Push(subdirectory);
                }
            }
        }

        private static List<Result<IFileSystemInfo>> TryList(IDirectoryInfo directory, string searchPattern)
        {
            try
            {
                return directory.EnumerateFileSystemInfos(searchPattern).Select(entry => Result.Success(entry)).ToList();
            }
            catch (Exception ex)
            {
                return new List<Result<IFileSystemInfo>> { Result.Failure<IFileSystemInfo>(ex.Message) };
            }
        }
    }
}
