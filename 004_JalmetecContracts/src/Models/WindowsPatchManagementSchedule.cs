/*
 * Plain settable integers for a patch schedule, with no range checks on day, hour or active window
 * bounds.
 */
namespace Jalmetec.Contracts.Models;

public class WindowsPatchManagementSchedule : IWindowsPatchManagementSchedule
{
    public int Day { get; set; }
    
    public int Hour { get; set; }
    
    public int ActiveStart { get; set; }
    
    public int ActiveEnd { get; set; }
}
