/*
 * Creates drive, directory and file wrappers. The interfaces are implemented explicitly, so each
 * Create is reachable only through its interface type, and every call returns a new wrapper.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Brinefen.Pal.Windows.IO
{
    public class FileSystemInfoFactory : IDriveInfoFactory, IDirectoryInfoFactory, IFileInfoFactory
    { 
        IDriveInfo IDriveInfoFactory.Create(string name) { return new DriveInfoWrap(name); }

        IDriveInfo[] IDriveInfoFactory.GetDrives() 
        {
            // Wraps each DriveInfo from GetDrives in order into a new array of the same length.
            return Array.ConvertAll<System.IO.DriveInfo, IDriveInfo>(System.IO.DriveInfo.GetDrives(), t => new DriveInfoWrap(t));
        }

        IDirectoryInfo IDirectoryInfoFactory.Create(string path) { return new DirectoryInfoWrap(path); }

        IFileInfo IFileInfoFactory.Create(string fileName) { return new FileInfoWrap(fileName); }
    }
}
