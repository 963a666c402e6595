namespace Jalmetec.Contracts.Models
{
    /// <summary>
    /// Event levels as Windows numbers them; Undefined stands for "%", any level.
    /// </summary>
    public enum EventLogSeverity
    {
        Undefined = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Verbose = 5
    }

    /// <summary>
    /// Which contact fields the request form requires besides the name. The view model and the
    /// view name the same choices differently, so both names are kept.
    /// </summary>
    public enum RequestFormFieldRequirements
    {
        None = 0,
        EmailRequired = 1,
        PhoneRequired = 2,
        BothRequired = 3,
        EitherRequired = 4,
        PhoneNumberRequired = PhoneRequired,
        EmailOrPhoneNumber = EitherRequired
    }

    /// <summary>
    /// Who sent a chat notice: the shop's user or this device.
    /// </summary>
    public enum ClientType
    {
        Unknown = 0,
        User = 1,
        Asset = 2
    }

    public enum FailedLoginDurationKind
    {
        None = 0,
        Minutes = 1,
        Hours = 2,
        Days = 3
    }

    /// <summary>
    /// What LowHddSpaceThresholdDto.Value counts: a percent of the drive or gigabytes free.
    /// </summary>
    public enum ThresholdKind
    {
        None = 0,
        Percent = 1,
        Gigabytes = 2
    }

    public enum RemoteAccessEventType
    {
        None = 0,
        Install = 1,
        Uninstall = 2,
        PasswordAssignment = 3
    }

    /// <summary>
    /// FREQ of a recurrence rule, which ScheduleSettings' byday, bymonthday and interval go with.
    /// </summary>
    public enum Freq
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3
    }

    public enum MwdScanType
    {
        None = 0,
        QuickScan = 1,
        FullScan = 2
    }
}
