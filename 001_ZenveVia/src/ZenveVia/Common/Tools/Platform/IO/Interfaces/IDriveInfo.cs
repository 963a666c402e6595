using System.IO;
using SystemInterface.IO;

namespace ZenveVia.Common.Tools.Platform.IO.Interfaces
{
    /// <summary>
    ///     Provides access to information on a drive.
    ///     This is an interface wrapper version of <see cref="DriveInfo"/>.
    /// </summary>
    public interface IDriveInfo
    {
        /// <summary>
        ///     Gets the name of the drive, such as C:\ or E:\.
        /// </summary>
        string Name { get; }

        /// <summary>
        ///     Gets the drive type, such as CD-ROM, removable, network, or fixed.
        /// </summary>
        DriveType DriveType { get; }

        /// <summary>
        ///     Gets the name of the file system, such as NTFS or FAT32.
        /// </summary>
        string DriveFormat { get; }

        /// <summary>
        ///     Gets a value that indicates whether a drive is ready.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        ///     Gets the amount of free space available on the drive, in bytes.
        /// </summary>
        long AvailableFreeSpace { get; }

        /// <summary>
        ///     Gets the total amount of free space available on the drive, in bytes.
        /// </summary>
        long TotalFreeSpace { get; }

        /// <summary>
        ///     Gets the total size of storage space on the drive, in bytes.
        /// </summary>
        long TotalSize { get; }

        /// <summary>
        ///     Gets the root directory of a drive.
        /// </summary>
        IDirectoryInfo RootDirectory { get; }

        /// <summary>
        ///     Gets or sets the volume label of a drive.
        /// </summary>
        string VolumeLabel { get; set; }
    }
}
