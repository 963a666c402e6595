using Microsoft.Win32;

namespace Brinefen.Pal.Windows.Win32
{
    /// <summary>
    /// The registry as RegistryWrap gives it out.
    /// </summary>
    public interface IRegistry
    {
        IRegistryKey ClassesRoot { get; }
        IRegistryKey CurrentConfig { get; }
        IRegistryKey CurrentUser { get; }
        IRegistryKey LocalMachine { get; }
        IRegistryKey PerformanceData { get; }
        IRegistryKey Users { get; }
        object GetValue(string keyName, string valueName, object defaultValue);
        void SetValue(string keyName, string valueName, object value);
        void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind);
    }

    public interface IRegistryKey
    {
    }

    /// <summary>
    /// Adapts RegistryKey to IRegistryKey; Instance gives out the wrapped key.
    /// </summary>
    public class RegistryKeyWrap : IRegistryKey
    {
        public RegistryKeyWrap(RegistryKey key)
        {
            Instance = key;
        }

        public RegistryKey Instance { get; }
    }
}
