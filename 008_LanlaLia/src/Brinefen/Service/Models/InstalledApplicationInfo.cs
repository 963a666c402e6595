using Jalmetec.Contracts.Models.SystemInfo;

namespace Brinefen.Service.Models
{
    /// <summary>
    /// An installed application as the device creation sends it.
    /// </summary>
    public class InstalledApplicationInfo : InstalledApplication
    {
    }
}
