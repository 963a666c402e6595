namespace Jalmetec.Contracts.Models;

public interface IWindowsPatchManagementSchedule
{
    int Day { get; }

    int Hour { get; }

    int ActiveStart { get; }

    int ActiveEnd { get; }
}
