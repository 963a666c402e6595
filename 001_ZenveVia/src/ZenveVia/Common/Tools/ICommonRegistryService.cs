using CSharpFunctionalExtensions;
using Microsoft.Win32;

namespace ZenveVia.Common.Tools
{
    public interface ICommonRegistryService
    {
        Result SetString(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName, string value);
        Result SetInt(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName, int value);
        Result<string> GetString(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName);
        Result<int> GetInt(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName);
        Result<string> TryGetString(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName);
        Result<int?> TryGetInt(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName);
    }
}
