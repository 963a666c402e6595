/*
 * Holds a FileSystemInfo and forwards each IFileSystemInfo member to it, serving as the base for
 * the file and directory wrappers, which downcast the same instance. Property reads come from the
 * state the FileSystemInfo caches on first access, so values such as Exists and the timestamps
 * stay stale until Refresh reloads them. Setters and Delete act on the file system at once.
 */
using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Brinefen.Pal.Windows.Security;

namespace Brinefen.Pal.Windows.IO
{
    class FileSystemInfoWrap : IFileSystemInfo
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so subclasses can safely downcast it.
        /// </summary>
        public FileSystemInfo FileSystemInfo { get; }

        public FileSystemInfoWrap(FileSystemInfo info)
        {
            FileSystemInfo = info;
        }

        public override string ToString()
        {
            return FileSystemInfo.ToString();
        }

        #region IFileSystemInfo Members

        public string FullName
        {
            get { return FileSystemInfo.FullName; }
        }

        public string Name
        {
            get { return FileSystemInfo.Name; }
        }

        public string Extension
        {
            get { return FileSystemInfo.Extension; }
        }

        public bool Exists
        {
            // Exists uses cached state, so after creating or deleting the item elsewhere, call
            // Refresh before trusting it.
            get { return FileSystemInfo.Exists; }
        }

        public FileAttributes Attributes
        {
            get { return FileSystemInfo.Attributes; }
            // Assigning writes the attributes to the file system immediately.
            set { FileSystemInfo.Attributes = value; }
        }

        public DateTime CreationTime
        {
            get { return FileSystemInfo.CreationTime; }
            set { FileSystemInfo.CreationTime = value; }
        }

        public DateTime CreationTimeUtc
        {
            get { return FileSystemInfo.CreationTimeUtc; }
            set { FileSystemInfo.CreationTimeUtc = value; }
        }

        public DateTime LastAccessTime
        {
            get { return FileSystemInfo.LastAccessTime; }
            set { FileSystemInfo.LastAccessTime = value; }
        }

        public DateTime LastAccessTimeUtc
        {
            get { return FileSystemInfo.LastAccessTimeUtc; }
            set { FileSystemInfo.LastAccessTimeUtc = value; }
        }

        public DateTime LastWriteTime
        {
            get { return FileSystemInfo.LastWriteTime; }
            set { FileSystemInfo.LastWriteTime = value; }
        }

        public DateTime LastWriteTimeUtc
        {
            get { return FileSystemInfo.LastWriteTimeUtc; }
            set { FileSystemInfo.LastWriteTimeUtc = value; }
        }

        public void Delete()
        {
            // For a directory, this parameterless Delete fails if the directory is not empty.
            FileSystemInfo.Delete();
        }

        public void Refresh()
        {
            FileSystemInfo.Refresh();
        }

        #endregion
    }
}
