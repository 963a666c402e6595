// Stand-in for the MetroFramework WinForms library (not served here): its message box, shown as the plain WinForms one.
using System.Windows.Forms;

namespace MetroFramework
{
    public static class MetroMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(owner, message, title, buttons, icon);
    }
}
