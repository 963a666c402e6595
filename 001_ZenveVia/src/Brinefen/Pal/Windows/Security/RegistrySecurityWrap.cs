/*
 * Presents a RegistrySecurity through IRegistrySecurity, forwarding reads and writes of its
 * security descriptor in SDDL text form.
 */
using System.Security.AccessControl;

namespace Brinefen.Pal.Windows.Security
{
    public class RegistrySecurityWrap : IRegistrySecurity
    {
        /// <summary>
        /// Starts from a new, empty RegistrySecurity.
        /// </summary>
        public RegistrySecurityWrap() : this(new RegistrySecurity())
        {
        }

        public RegistrySecurityWrap(RegistrySecurity registrySecurity)
        {
            Instance = registrySecurity;
        }

        public RegistrySecurity Instance { get; }

        /// <summary>
        /// includeSections selects which parts of the descriptor appear in the SDDL string.
        /// </summary>
        public string GetSecurityDescriptorSddlForm(AccessControlSections includeSections)
        {
            return Instance.GetSecurityDescriptorSddlForm(includeSections);
        }

        public void SetSecurityDescriptorSddlForm(string sddlForm)
        {
            Instance.SetSecurityDescriptorSddlForm(sddlForm);
        }
    }
}
