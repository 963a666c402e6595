/*
 * Contract for finding the physical drive behind a drive and classifying a drive's media as HDD,
 * SSD or unspecified.
 */
using System.IO;
using System.Management;
using Serilog;

namespace Jalmetec
{
    public interface ISSDCheck
    {
        bool GetPhysicalDrive(DriveInfo driveInfo, out string physicalDrive);
        MediaType GetMediaType(string drive);
    }
    public enum MediaType : ushort
    {
        Unspecified = 0,
        HDD = 3,
        SSD = 4
    }
}
