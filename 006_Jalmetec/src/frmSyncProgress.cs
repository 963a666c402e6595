using MetroFramework.Forms;

namespace Jalmetec
{
    /// <summary>
    /// The sync progress window that SystemTray shows on Shift plus left click under Brinefen,
    /// once it has been handed one through set_progress_form.
    /// </summary>
    public class frmSyncProgress : MetroForm
    {
    }
}
