namespace Jalmetec.Contracts.Models.WatchdogConfig
{
    // The values of WindowsDefenderPolicy's settings, numbered as in the Defender CSP that its
    // summary links; a policy may carry the number or the name.

    public enum CloudProtection
    {
        Disabled = 0,
        Basic = 1,
        Advanced = 2
    }

    public enum AutomaticSampleSubmission
    {
        AlwaysPrompt = 0,
        SendSafeSamples = 1,
        NeverSend = 2,
        SendAllSamples = 3
    }

    public enum MwdThreatAction
    {
        /// <summary>No action set: Defender's own default applies.</summary>
        Default = 0,
        Clean = 1,
        Quarantine = 2,
        Remove = 3,
        Allow = 6,
        UserDefined = 8,
        Block = 10
    }

    public enum ScheduleType
    {
        /// <summary>No scheduled scan.</summary>
        None = 0,
        Quick = 1,
        Full = 2
    }

    public enum ScheduleFrequency
    {
        EveryDay = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7,
        Never = 8
    }

    public enum SmartScreen
    {
        Disabled = 0,
        Enabled = 1
    }

    public enum PuaDetectBlock
    {
        Off = 0,
        Block = 1,
        Audit = 2
    }
}
