/*
 * Maps null to null, and otherwise wraps the RegistrySecurity in a new RegistrySecurityWrap.
 */
using System.Security.AccessControl;

namespace Brinefen.Pal.Windows.Security
{
    public static class Extensions
    {
        public static RegistrySecurityWrap Wrap(this RegistrySecurity instance)
        {
            return instance == null ? null : new RegistrySecurityWrap(instance);
        }
    }
}
