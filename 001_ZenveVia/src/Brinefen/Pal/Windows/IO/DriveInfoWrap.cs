/*
 * Presents a .NET DriveInfo through IDriveInfo by forwarding each property to the held instance.
 * RootDirectory is rebuilt from the drive name on each read, and ToString returns that name.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Brinefen.Pal.Windows.Security;

namespace Brinefen.Pal.Windows.IO
{
    class DriveInfoWrap : IDriveInfo
    {
        readonly DriveInfo _info;

        public DriveInfoWrap(string name)
            : this(new DriveInfo(name))
        {
        }

        /// <summary>
        /// Both constructors end here, so _info is never null once an object exists.
        /// </summary>
        public DriveInfoWrap(DriveInfo info)
        {
            if (info == null)
                throw new ArgumentNullException();

            _info = info;
        }

        #region IDriveInfo Members

        public string Name
        {
            get { return _info.Name; }
        }

        public DriveType DriveType
        {
            get { return _info.DriveType; }
        }

        /// <summary>
        /// DriveFormat and the size properties query the drive on each read and fail if it is not
        /// ready, so check IsReady first.
        /// </summary>
        public string DriveFormat
        {
            get { return _info.DriveFormat; }
        }

        public bool IsReady
        {
            get { return _info.IsReady; }
        }

        public long AvailableFreeSpace
        {
            get { return _info.AvailableFreeSpace; }
        }

        public long TotalFreeSpace
        {
            get { return _info.TotalFreeSpace; }
        }

        public long TotalSize
        {
            get { return _info.TotalSize; }
        }

        public IDirectoryInfo RootDirectory
        {
            // Uses the drive name as a path, so a drive named C:\ yields a directory wrapper for
            // C:\.
            get { return new DirectoryInfoWrap(Name); }
        }

        public string VolumeLabel
        {
            get { return _info.VolumeLabel; }
            set { _info.VolumeLabel = value; }
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
