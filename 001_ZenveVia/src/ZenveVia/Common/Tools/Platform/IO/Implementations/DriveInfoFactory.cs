/*
 * Wraps System.IO.DriveInfo behind IDriveInfo. The factory builds one wrapper for a given drive
 * name, or one for each drive the system reports, and each wrapper forwards its properties to the
 * DriveInfo it holds.
 */
using System.IO;
using System.Linq;
using ZenveVia.Common.Tools.Platform.IO.Interfaces;
using SystemInterface.IO;
using SystemWrapper.IO;

namespace ZenveVia.Common.Tools.Platform.IO.Implementations
{
    public class DriveInfoFactory : IDriveInfoFactory
    {
        public IDriveInfo Create(string name)
        {
            return new DriveInfoWrap(name);
        }

        public IDriveInfo[] GetDrives()
        {
            // Wrappers come back in the same order DriveInfo.GetDrives returns the drives.
            return DriveInfo.GetDrives()
                            .Select(t => new DriveInfoWrap(t))
                            .Cast<IDriveInfo>()
                            .ToArray();
        }
    }

    internal class DriveInfoWrap : IDriveInfo
    {
        private readonly DriveInfo _info;

        public DriveInfoWrap(string name) : this(new DriveInfo(name))
        {
        }

        public DriveInfoWrap(DriveInfo info)
        {
            // Rejecting a null here lets every property below forward to _info without a check.
            _info = info ?? throw new System.ArgumentNullException();
        }

        public string Name => _info.Name;
        public DriveType DriveType => _info.DriveType;
        public string DriveFormat => _info.DriveFormat;
        public bool IsReady => _info.IsReady;
        public long AvailableFreeSpace => _info.AvailableFreeSpace;
        public long TotalFreeSpace => _info.TotalFreeSpace;
        public long TotalSize => _info.TotalSize;
        /// <summary>
        /// A new DirectoryInfoWrap is built from the drive name on every read.
        /// </summary>
        public IDirectoryInfo RootDirectory => new DirectoryInfoWrap(Name);

        public string VolumeLabel
        {
            get => _info.VolumeLabel;
            set => _info.VolumeLabel = value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
