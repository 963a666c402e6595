using System;
using System.Collections.Generic;

namespace Brinefen.Pal.Windows.IO
{
    /// <summary>
    /// The file-system views that the wrappers here implement, with the members their callers use.
    /// </summary>
    public interface IFileSystemInfo
    {
        string FullName { get; }

        DateTime LastAccessTimeUtc { get; set; }
    }

    public interface IFileInfo : IFileSystemInfo
    {
    }

    public interface IDirectoryInfo : IFileSystemInfo
    {
        IEnumerable<IFileSystemInfo> EnumerateFileSystemInfos(string searchPattern);
    }

    public interface IDriveInfo
    {
    }

    public interface IDriveInfoFactory
    {
        IDriveInfo Create(string name);

        IDriveInfo[] GetDrives();
    }

    public interface IDirectoryInfoFactory
    {
        IDirectoryInfo Create(string path);
    }

    public interface IFileInfoFactory
    {
        IFileInfo Create(string fileName);
    }
}
