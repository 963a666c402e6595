/*
 * Wraps a watchdog identifier string in its own type and offers three predefined instances as
 * shared static fields.
 */
namespace ZenveVia.Common.Tools
{
    public class WatchdogName
    {
        public string Name { get; }

        public WatchdogName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// These instances are created once, when the class is first used, and then shared by every
        /// caller.
        /// </summary>
        public static WatchdogName MainService = new WatchdogName("MainService");
        public static WatchdogName MainServiceUpdater = new WatchdogName("MainServiceUpdater");
        public static WatchdogName LiveServiceHeartbeat = new WatchdogName("LiveServiceHeartbeat");
    }
}
