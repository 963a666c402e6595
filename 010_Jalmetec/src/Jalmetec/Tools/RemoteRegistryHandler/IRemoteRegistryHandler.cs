/*
 * Contract for checking and reading registry keys through a WMI ManagementScope, which may target
 * another machine.
 */
using System.Management;

namespace Jalmetec.Tools.RemoteRegistryHandler
{
    public interface IRemoteRegistryHandler
    {
        bool CheckRegistryPathExists(ManagementScope scope, HkeyEnum key, string subKey);

        T ReadRegistryValue<T>(ManagementScope scope, HkeyEnum key, string registryPath, string valueName);
    }

    /// <summary>
    /// Predefined Windows root key handles, passed as hDefKey to StdRegProv.
    /// </summary>
    public enum HkeyEnum : uint
    {
        HKEY_CLASSES_ROOT = (uint)0x80000000,
        HKEY_CURRENT_USER = (uint)0x80000001,
        HKEY_LOCAL_MACHINE = (uint)0x80000002,
        HKEY_USERS = (uint)0x80000003,
        HKEY_CURRENT_CONFIG = (uint)0x80000005
    }
}
