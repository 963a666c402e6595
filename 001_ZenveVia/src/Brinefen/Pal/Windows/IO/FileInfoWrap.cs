/*
 * Presents a .NET FileInfo through IFileInfo. The base wrapper holds the FileInfo and serves the
 * members shared with directories, while this class adds the file-only ones.
 */
using System.Security.AccessControl;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Brinefen.Pal.Windows.Security;

namespace Brinefen.Pal.Windows.IO
{
    class FileInfoWrap : FileSystemInfoWrap, IFileInfo
    {
        public new FileInfo FileInfo
        {
            // The cast holds because both constructors pass a FileInfo to the base class.
            get { return (FileInfo) FileSystemInfo; }
        }

        public FileInfoWrap(string path)
            : this(new FileInfo(path))
        {
        }

        public FileInfoWrap(FileInfo info)
            : base(info)
        {
        }

        #region IFileInfo Members

        public IDirectoryInfo Directory
        {
            // Returns null when the file has no parent directory, otherwise a new wrapper on each
            // read.
            get { return FileInfo.Directory == null ? null : new DirectoryInfoWrap(FileInfo.Directory); }
        }

        public string DirectoryName
        {
            get { return FileInfo.DirectoryName; }
        }

        public bool IsReadOnly
        {
            get { return FileInfo.IsReadOnly; }
        }

        public long Length
        {
            // Reading Length for a file that does not exist throws.
            get { return FileInfo.Length; }
        }
        #endregion
    }
}
