// Stand-in for the WUApiLib COM interop (Windows Update Agent API, not served here): the Automatic Updates
// settings. No Windows Update agent can be asked here, so it answers as a machine where Automatic Updates were
// never set up: notification level not configured, every day at 0 h, not required by policy, service not enabled.
// Save and EnableService keep their values for the rest of this process (nothing is written to the system), so a
// later AutomaticUpdatesClass reads what was saved.
namespace WUApiLib
{
    public enum AutomaticUpdatesNotificationLevel
    {
        aunlNotConfigured = 0,
        aunlDisabled = 1,
        aunlNotifyBeforeDownload = 2,
        aunlNotifyBeforeInstallation = 3,
        aunlScheduledInstallation = 4
    }

    public enum AutomaticUpdatesScheduledInstallationDay
    {
        ausidEveryDay = 0,
        ausidEverySunday = 1,
        ausidEveryMonday = 2,
        ausidEveryTuesday = 3,
        ausidEveryWednesday = 4,
        ausidEveryThursday = 5,
        ausidEveryFriday = 6,
        ausidEverySaturday = 7
    }

    public interface IAutomaticUpdatesSettings
    {
        AutomaticUpdatesNotificationLevel NotificationLevel { get; set; }

        AutomaticUpdatesScheduledInstallationDay ScheduledInstallationDay { get; set; }

        int ScheduledInstallationTime { get; set; }

        bool Required { get; }

        void Save();
    }

    public class AutomaticUpdatesClass
    {
        private static readonly object Sync = new object();
        private static AutomaticUpdatesSettings saved = new AutomaticUpdatesSettings();
        private static bool serviceEnabled;

        public IAutomaticUpdatesSettings Settings { get; } = Saved();

        public bool ServiceEnabled
        {
            get
            {
                lock (Sync)
                {
                    return serviceEnabled;
                }
            }
        }

        public void EnableService()
        {
            lock (Sync)
            {
                serviceEnabled = true;
            }
        }

        private static AutomaticUpdatesSettings Saved()
        {
            lock (Sync)
            {
                return saved.Copy();
            }
        }

        private sealed class AutomaticUpdatesSettings : IAutomaticUpdatesSettings
        {
            public AutomaticUpdatesNotificationLevel NotificationLevel { get; set; }

            public AutomaticUpdatesScheduledInstallationDay ScheduledInstallationDay { get; set; }

            public int ScheduledInstallationTime { get; set; }

            public bool Required => false;

            public AutomaticUpdatesSettings Copy() => (AutomaticUpdatesSettings)MemberwiseClone();

            public void Save()
            {
                lock (Sync)
                {
                    saved = Copy();
                }
            }
        }
    }
}
