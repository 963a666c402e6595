/*
 * Maps a null RegistryKey to null, and otherwise wraps it in a new RegistryKeyWrap.
 */
using System.Runtime.Versioning;

namespace Brinefen.Pal.Windows.Win32
{
    public static class Extensions
    {
        public static RegistryKeyWrap Wrap(this Microsoft.Win32.RegistryKey key)
        {
            return key != null ? new RegistryKeyWrap(key) : null;
        }
    }
}
