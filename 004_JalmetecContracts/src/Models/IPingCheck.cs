using System;

namespace Jalmetec.Contracts.Models
{
    /// <summary>
    /// Ping check received from the Brinefen API. Unlike the other contracts, every member has a
    /// setter, so implementers must allow the values to be assigned.
    /// </summary>
    public interface IPingCheck
    {
        int AccountId { get; set; }
        int AlarmAfter { get; set; }
        int AssetId { get; set; }
        string CheckType { get; set; }
        DateTime CreatedAt { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        int ReArmAfter { get; set; }
        int ScheduleValue { get; set; }
        string RemoteHost { get; set; }
        string Slug { get; set; }
        DateTime UpdatedAt { get; set; }
    }
}
