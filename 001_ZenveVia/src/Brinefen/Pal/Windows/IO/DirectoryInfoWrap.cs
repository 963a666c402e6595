/*
 * Presents a .NET DirectoryInfo through the IDirectoryInfo interface. Each member forwards to the
 * held DirectoryInfo, and any DirectoryInfo, FileInfo or FileSystemInfo it returns is wrapped by
 * the Map extensions at the bottom of the file. Members that return arrays are converted at once
 * into a new array of the same length. Members that return enumerables are wrapped lazily through
 * Select, so the directory is read and each entry wrapped only as the caller iterates. Every call
 * builds new wrapper objects, and nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.IO;
using Brinefen.Pal.Windows.Security;

namespace Brinefen.Pal.Windows.IO
{
    class DirectoryInfoWrap : FileSystemInfoWrap, IDirectoryInfo
    {
        /// <summary>
        /// Casting the stored FileSystemInfo always succeeds, because both constructors hand the
        /// base class a DirectoryInfo.
        /// </summary>
        public new DirectoryInfo DirectoryInfo
        {
            get { return (DirectoryInfo) FileSystemInfo; }
        }

        /// <summary>
        /// Building a DirectoryInfo from a path does not require the directory to exist yet, so
        /// Create can be called later on the same wrapper.
        /// </summary>
        public DirectoryInfoWrap(string path)
            : this(new DirectoryInfo(path))
        {
        }

        public DirectoryInfoWrap(DirectoryInfo info)
            : base(info)
        {
        }

        #region IDirectoryInfo Members

        /// <summary>
        /// At a root such as C:\ the underlying Parent is null, so null is returned rather than a
        /// wrapper around null.
        /// </summary>
        public IDirectoryInfo Parent
        {
            get
            {
                return (DirectoryInfo.Parent == null) ? null : new DirectoryInfoWrap(DirectoryInfo.Parent);
            }
        }

        /// <summary>
        /// A new wrapper is built on each read, so two reads give different objects for the same
        /// root.
        /// </summary>
        public IDirectoryInfo Root
        {
            get
            {
                return new DirectoryInfoWrap(DirectoryInfo.Root);
            }
        }

        public void Create()
        {
            DirectoryInfo.Create();
        }

        /// <summary>
        /// The returned wrapper points at the subdirectory just created, not at this directory.
        /// </summary>
        public IDirectoryInfo CreateSubdirectory(string path)
        {
            return new DirectoryInfoWrap(DirectoryInfo.CreateSubdirectory(path));
        }

        public void MoveTo(string destDirName)
        {
            DirectoryInfo.MoveTo(destDirName);
        }

        public void Delete(bool recursive)
        {
            DirectoryInfo.Delete(recursive);
        }

        #endregion

        #region IDirectoryInfo Members

        /// <summary>
        /// Get* members fill the whole array first, then the array Map overload converts it index
        /// by index, keeping order and length.
        /// </summary>
        public IFileInfo[] GetFiles()
        {
            return this.DirectoryInfo.GetFiles().Map();
        }

        public IFileInfo[] GetFiles(string searchPattern)
        {
            return this.DirectoryInfo.GetFiles(searchPattern).Map();
        }

        public IFileInfo[] GetFiles(string searchPattern, SearchOption searchOption)
        {
            return this.DirectoryInfo.GetFiles(searchPattern, searchOption).Map();
        }

        public IDirectoryInfo[] GetDirectories()
        {
            return this.DirectoryInfo.GetDirectories().Map();
        }

        public IDirectoryInfo[] GetDirectories(string searchPattern)
        {
            return this.DirectoryInfo.GetDirectories(searchPattern).Map();
        }

        public IDirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption)
        {
            return this.DirectoryInfo.GetDirectories(searchPattern, searchOption).Map();
        }

        public IFileSystemInfo[] GetFileSystemInfos()
        {
            return this.DirectoryInfo.GetFileSystemInfos().Map();
        }

        public IFileSystemInfo[] GetFileSystemInfos(string searchPattern)
        {
            return this.DirectoryInfo.GetFileSystemInfos(searchPattern).Map();
        }

        public IFileSystemInfo[] GetFileSystemInfos(string searchPattern, SearchOption searchOption)
        {
            return this.DirectoryInfo.GetFileSystemInfos(searchPattern, searchOption).Map();
        }

        /// <summary>
        /// Enumerate* results are deferred: listing and wrapping happen during iteration, so I/O
        /// errors surface while the caller loops, not at this call.
        /// </summary>
        public IEnumerable<IFileInfo> EnumerateFiles()
        {
            return this.DirectoryInfo.EnumerateFiles().Map();
        }

        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern)
        {
            return this.DirectoryInfo.EnumerateFiles(searchPattern).Map();
        }

        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, SearchOption searchOption)
        {
            return this.DirectoryInfo.EnumerateFiles(searchPattern, searchOption).Map();
        }

        public IEnumerable<IDirectoryInfo> EnumerateDirectories()
        {
            return this.DirectoryInfo.EnumerateDirectories().Map();
        }

        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern)
        {
            return this.DirectoryInfo.EnumerateDirectories(searchPattern).Map();
        }

        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption)
        {
            return this.DirectoryInfo.EnumerateDirectories(searchPattern, searchOption).Map();
        }

        public IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos()
        {
            return this.DirectoryInfo.EnumerateFileSystemInfos().Map();
        }

        public IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos(string searchPattern)
        {
            return this.DirectoryInfo.EnumerateFileSystemInfos(searchPattern).Map();
        }

        public IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos(string searchPattern, SearchOption searchOption)
        {
            return this.DirectoryInfo.EnumerateFileSystemInfos(searchPattern, searchOption).Map();
        }

        #endregion
    }

    /// <summary>
    /// Supplies the Map overloads that turn .NET file-system objects into their wrapper interfaces
    /// for both arrays and sequences.
    /// </summary>
    static class DirectoryInfoWrapImplementationExtensions
    {
        /// <summary>
        /// The mapper delegates are static and reused, so no new delegate is allocated per call.
        /// </summary>
        static readonly Func<FileInfo, IFileInfo> FileMapper 
            = value => new FileInfoWrap(value);

        static readonly Func<DirectoryInfo, IDirectoryInfo> DirectoryMapper 
            = value => new DirectoryInfoWrap(value);

        /// <summary>
        /// Picks the wrapper by runtime type: DirectoryInfo becomes DirectoryInfoWrap, FileInfo
        /// becomes FileInfoWrap, and any other type gets the plain base wrapper. The cast to
        /// FileSystemInfoWrap gives the conditional's branches a common type.
        /// </summary>
        static readonly Func<FileSystemInfo, IFileSystemInfo> FileSystemMapper =
            value => value is DirectoryInfo ? (FileSystemInfoWrap)
                new DirectoryInfoWrap((DirectoryInfo)value) :
                (value is FileInfo ? new FileInfoWrap((FileInfo)value) : new FileSystemInfoWrap(value));

        /// <summary>
        /// Select is deferred, so enumerating the result twice wraps each entry twice, giving new
        /// objects each time.
        /// </summary>
        internal static IEnumerable<IFileInfo> Map(this IEnumerable<FileInfo> source)
        {
            return source.Select(FileMapper);
        }

        internal static IEnumerable<IDirectoryInfo> Map(this IEnumerable<DirectoryInfo> source)
        {
            return source.Select(DirectoryMapper);
        }

        internal static IEnumerable<IFileSystemInfo> Map(this IEnumerable<FileSystemInfo> source)
        {
            return source.Select(FileSystemMapper);
        }

        /// <summary>
        /// For array arguments C# prefers these array overloads over the IEnumerable ones, which is
        /// why the Get* members get arrays back.
        /// </summary>
        internal static IFileInfo[] Map(this FileInfo[] source)
        {
            return source.Map(FileMapper);
        }

        internal static IDirectoryInfo[] Map(this DirectoryInfo[] source)
        {
            return source.Map(DirectoryMapper);
        }

        internal static IFileSystemInfo[] Map(this FileSystemInfo[] source)
        {
            return source.Map(FileSystemMapper);
        }

        /// <summary>
        /// Allocates a result of the same length and maps source[i] into result[i]. For example,
        /// three FileInfo entries give an IFileInfo[3] in the same order. An empty source gives an
        /// empty array.
        /// </summary>
        internal static T2[] Map<T1, T2>(this T1[] source, Func<T1, T2> mapper)
        {
            var result
                = new T2[source.Length];

            for (var i = 0; i < source.Length; i++)
            {
                result[i] = mapper(source[i]);
            }

            return result;
        }
    }
}
