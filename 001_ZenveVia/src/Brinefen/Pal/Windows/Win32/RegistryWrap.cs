/*
 * Presents the static Microsoft.Win32.Registry class through the IRegistry interface. Each
 * root-hive property wraps the hive key again on every read, and the value methods pass full key
 * paths straight to the static Registry methods.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Brinefen.Pal.Windows.Win32
{
    public class RegistryWrap : IRegistry
    {
        /// <summary>
        /// The null-conditional operator passes null through if a hive is unavailable. Otherwise
        /// each read returns a fresh wrapper.
        /// </summary>
        public IRegistryKey ClassesRoot => Microsoft.Win32.Registry.ClassesRoot?.Wrap();

        public IRegistryKey CurrentConfig => Microsoft.Win32.Registry.CurrentConfig?.Wrap();

        public IRegistryKey CurrentUser => Microsoft.Win32.Registry.CurrentUser?.Wrap();

        public IRegistryKey LocalMachine => Microsoft.Win32.Registry.LocalMachine?.Wrap();

        public IRegistryKey PerformanceData => Microsoft.Win32.Registry.PerformanceData?.Wrap();

        public IRegistryKey Users => Microsoft.Win32.Registry.Users?.Wrap();

        /// <summary>
        /// keyName must begin with a root name, as in HKEY_CURRENT_USER\Software. The result is
        /// null if the key is missing and defaultValue if the value is missing.
        /// </summary>
        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            return Microsoft.Win32.Registry.GetValue(keyName, valueName, defaultValue);
        }

        public void SetValue(string keyName, string valueName, object value)
        {
            // Creates the key if it does not exist, and infers the value kind from the object's
            // type.
            Microsoft.Win32.Registry.SetValue(keyName, valueName, value);
        }

        public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            Microsoft.Win32.Registry.SetValue(keyName, valueName, value, valueKind);
        }
    }
}
