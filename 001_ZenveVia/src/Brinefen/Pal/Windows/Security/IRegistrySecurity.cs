using System.Security.AccessControl;

namespace Brinefen.Pal.Windows.Security
{
    public interface IRegistrySecurity
    {
        string GetSecurityDescriptorSddlForm(AccessControlSections includeSections);
        void SetSecurityDescriptorSddlForm(string sddlForm);
    }
}
