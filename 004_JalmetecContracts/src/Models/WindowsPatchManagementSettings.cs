/*
 * Holds an activation string and an optional concrete patch schedule.
 */
namespace Jalmetec.Contracts.Models;

public class WindowsPatchManagementSettings : IWindowsPatchManagementSettings
{
    public string? Activate { get; set; }
    public WindowsPatchManagementSchedule? Schedule { get; set; }
    /// <summary>
    /// Interface callers get the same concrete Schedule object, or null.
    /// </summary>
    IWindowsPatchManagementSchedule? IWindowsPatchManagementSettings.Schedule => Schedule;
}
