namespace Jalmetec.Contracts.Models
{
    /// <summary>
    /// Low disk space thresholds of a policy: the older single percent, the per-drive list and
    /// the default for drives not listed.
    /// </summary>
    public interface ILowHddSpaceThresholds
    {
        double? LowHddSpaceThreshold { get; }
        LowHddSpaceThresholdDto[] LowHddSpaceThresholds { get; }
        LowHddSpaceThresholdDto LowHddSpaceThresholdDefault { get; }
    }
}
