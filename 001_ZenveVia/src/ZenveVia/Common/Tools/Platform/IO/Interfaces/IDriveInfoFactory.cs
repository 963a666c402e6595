namespace ZenveVia.Common.Tools.Platform.IO.Interfaces
{
    /// <summary>
    ///     Interface for work with static <see cref="System.IO.DriveInfo"/>.
    ///     Provides an opportunity on adding new methods without
    ///     change static <see cref="System.IO.DriveInfo"/>.
    /// </summary>
    public interface IDriveInfoFactory
    {
        /// <summary>
        ///     Creates a new instance of <see cref="IDriveInfo"/> for the specified drive name.
        /// </summary>
        /// <param name="name">A valid drive path or drive letter. This can be either uppercase or lowercase, 'a' to 'z'. A null value is not valid. </param>
        /// <returns>
        ///     Information about the specified drive. This can be various devices such as 
        ///     hard drive, CD-ROM drive, DVD, etc. 
        /// </returns>
        IDriveInfo Create(string name);

        /// <summary>
        ///     Retrieves the drive names of all logical drives on a computer.
        /// </summary>
        /// <returns>
        ///     An array of type <see cref="IDriveInfo"/> that represents the logical drives on a computer.
        /// </returns>
        IDriveInfo[] GetDrives();
    }
}
