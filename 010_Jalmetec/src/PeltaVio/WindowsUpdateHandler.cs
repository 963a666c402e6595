/*
 * Reads and changes Windows Update configuration through the WUApiLib automatic-updates and search
 * APIs and the registry, then reports the result to a server. apply_settings writes the settings:
 * it enables updates, then sets either Windows 10 active hours or a day-and-hour install schedule.
 * It then calls gather_data and post_wpm_status, so the server receives the state just after the
 * change. The setters record failures in a shared static message. gather_data copies that message
 * into the report and then clears it, so an error shows up in the next report.
 */
using CSharpFunctionalExtensions;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenveVia.Common.Tools;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using WUApiLib;

namespace PeltaVio
{
    /// <summary>
    /// All members are static and share the single error_message field, so a report may carry an
    /// error left by any earlier setter call.
    /// </summary>
    public static class WindowsUpdateHandler
    {
        /// <summary>
        /// Holds the last error from enable_windows_updates, set_schedule or set_active_hours, and
        /// a later failure overwrites an earlier one. gather_data resets it to empty after copying
        /// it. It starts as null, which differs from "", so before the first reset wu_error is
        /// assigned null.
        /// </summary>
        private static string error_message;

        /// <summary>
        /// Builds the status report. The update-service state and schedule are always included;
        /// with comprehensive it also adds the pending-update counts and the most recent install
        /// day. Each helper catches its own errors and returns defaults, and the outer catch
        /// returns an all-null wpm_status for failures outside them.
        /// </summary>
        public static wpm_status gather_data(
            string uuid,
            bool comprehensive = true)
        {
            try
            {
                wpm_status wpmStatus = new wpm_status();
                DebugHandler.Write("Checking Windows Update info...", DebugType.Info);
                wpmStatus.windows_update = is_update_enabled();
                wpmStatus.wu_schedule = get_update_schedule();
                if (comprehensive)
                {
                    // These two run full update searches, so they are skipped when comprehensive
                    // is false and the two fields stay null.
                    wpmStatus.wu_available = get_available_updates();
                    wpmStatus.wu_latest = get_recent_windows_updates();
                }
                // Copies any pending setter error into the report, then clears it so the same
                // error is not sent again in a later report.
                if (error_message != "")
                    wpmStatus.wu_error = error_message;
                error_message = "";
                wpmStatus.uuid = uuid;
                return wpmStatus;
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Posting WPM data: " + ex.Message, DebugType.ERROR);
                return new wpm_status();
            }
        }

        /// <summary>
        /// Applies server-provided patch settings and posts the resulting state. Returns false when
        /// an exception escapes or the Brinefen noop option is missing, and true otherwise.
        /// </summary>
        public static bool apply_settings(
          IWindowsPatchManagementSettings settings,
          BrinefenOptions brinefenOption,
          string uuid,
          string url)
        {
            try
            {
                DebugHandler.print_section("Windows Patch Management", true);
                DebugHandler.dump_object(settings, "WPM Settings");
                // For the Brinefen product the noop option gates everything. If it is missing, the
                // method stops with false. If it is true, the method stops with true and nothing
                // is changed or posted. Only an explicit false falls through to apply the
                // settings.
                if (ProductNameProvider.Instanse.Name == "Brinefen")
                {
                    if (!brinefenOption.NoopWindowsUpdates.HasValue)
                    {
                        DebugHandler.Write("Windows Updates Management is disabled, not changing settings for windows updates. (noop Windows setting is not set up)", DebugType.Info);
                        return false;
                    }
                    if (brinefenOption.NoopWindowsUpdates.Value)
                    {
                        Log.Debug("Windows Updates Management is disabled, not changing settings for windows updates. (noop)");
                        return true;
                    }
                }
                // Updates are only switched on here, never off: a false Activate leaves the
                // current notification level as it is.
                if (Convert.ToBoolean(settings.Activate))
                    enable_windows_updates();
                // Windows 10 gets the registry active-hours window, and other versions get the
                // scheduled-installation day and hour, so only one of the two setting pairs is
                // applied.
                if (OperatingSystem.check() == OperatingSystem.Windows.Ten)
                    set_active_hours(settings.Schedule.ActiveStart, settings.Schedule.ActiveEnd);
                else
                    set_schedule(settings.Schedule.Hour, settings.Schedule.Day);
                // Runs after the setters, so the posted report reflects the new settings and
                // carries any error_message they left. It uses the comprehensive gather, including
                // both update searches.
                post_wpm_status(gather_data(uuid), url);
                DebugHandler.print_section("Windows Patch Management", false);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Applying WPM data");
                return false;
            }
        }

        /// <summary>
        /// Sends the report as JSON with an HTTP PUT to the device endpoint under url_path.
        /// Failures are logged and swallowed, so callers cannot tell whether the post succeeded.
        /// </summary>
        public static void post_wpm_status(wpm_status status, string url_path)
        {
            try
            {
                DebugHandler.dump_object(status, "WPM Status");
                WebSync.http_put(url_path + "/device_api/device",
                    JsonConvert.SerializeObject(status));
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Error posting WPM status: " +
                    ex.Message, DebugType.ERROR);
            }
        }

        /// <summary>
        /// Returns "wu_on" only when the service is enabled and the notification level is scheduled
        /// installation, which is the state enable_windows_updates sets. Any other level or a
        /// disabled service gives "wu_off", and an exception leaves "wu_unknown".
        /// </summary>
        private static string is_update_enabled()
        {
            DebugHandler.Write("Checking if update service is enabled...",
                DebugType.Info);
            string status = "wu_unknown";
            try
            {
                AutomaticUpdatesClass automaticUpdatesClass = new AutomaticUpdatesClass();
                DebugHandler.Write("notification level: " + ((automaticUpdatesClass.Settings.NotificationLevel)
                    .ToString()), DebugType.Info);
                DebugHandler.Write("enabled: " + automaticUpdatesClass.ServiceEnabled.ToString(),
                    DebugType.Info);
                DebugHandler.Write("schedule: " + ((automaticUpdatesClass.Settings.ScheduledInstallationDay)
                    .ToString()), DebugType.Info);
                DebugHandler.Write("required" + automaticUpdatesClass.Settings.Required.ToString(),
                    DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
                status = !automaticUpdatesClass.ServiceEnabled ||
                    automaticUpdatesClass.Settings.NotificationLevel !=
                      AutomaticUpdatesNotificationLevel.aunlScheduledInstallation ?
                    "wu_off" : "wu_on";
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Checking if update is enabled: " +
                    ex.Message, DebugType.ERROR);
            }
            return status;
        }

        /// <summary>
        /// Returns day, hour, active_start and active_end as integers, each 0 unless read. Day and
        /// hour come from the automatic-update settings. Active hours are read from the registry
        /// only on Windows 10, and they stay 0 elsewhere or when the key is absent.
        /// </summary>
        private static JObject get_update_schedule()
        {
            DebugHandler.Write("Checking update schedule...", DebugType.Info);
            JObject jobject = new JObject();
            int scheduledDay = 0;
            int scheduledHour = 0;
            int activeHoursStart = 0;
            int activeHoursEnd = 0;
            // Values assigned before an exception are kept, so a failure in the registry read
            // still reports the day and hour.
            try
            {
                AutomaticUpdatesClass automaticUpdatesClass = new AutomaticUpdatesClass();
                DebugHandler.Write("schedule day:  " + ((automaticUpdatesClass.Settings.ScheduledInstallationDay)
                    .ToString()), DebugType.Info);
                DebugHandler.Write("schedule time: " + automaticUpdatesClass.Settings
                    .ScheduledInstallationTime.ToString( ), DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
                scheduledDay = (int)automaticUpdatesClass.Settings.ScheduledInstallationDay;
                scheduledHour = automaticUpdatesClass.Settings.ScheduledInstallationTime;
                if (OperatingSystem.check() == OperatingSystem.Windows.Ten)
                {
                    using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings");
                    if (registryKey != null)
                    {
                        DebugHandler.Write("Active hours schedule", DebugType.Info);
                        // A missing value within an existing key falls back to 8 for start and 20
                        // for end. Convert.ToInt32 turns both the stored value and these string
                        // defaults into integers.
                        activeHoursStart = Convert.ToInt32(registryKey.GetValue("ActiveHoursStart") ??
                            "8");
                        activeHoursEnd = Convert.ToInt32(registryKey.GetValue("ActiveHoursEnd") ??
                            "20");
                    }
                }
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Getting Windows Update schedule: " +
                    ex.Message, DebugType.ERROR);
            }
            jobject["day"] = scheduledDay;
            jobject["hour"] = scheduledHour;
            jobject["active_end"] = activeHoursEnd;
            jobject["active_start"] = activeHoursStart;
            return jobject;
        }

        /// <summary>
        /// Counts updates that the search returns but that are not installed, splitting them into
        /// required (IsMandatory) and optional. An exception keeps the counts reached so far.
        /// </summary>
        private static JObject get_available_updates()
        {
            JObject jobject = new JObject();
            int requiredCount = 0;
            int optionalCount = 0;
            try
            {
                DebugHandler.Write("Searching for available updates...",
                    DebugType.Info);
                // The empty criteria string is passed straight to the searcher, and the
                // IsInstalled check below decides what gets counted.
                ISearchResult searchResult =
                    new UpdateSessionClass().CreateUpdateSearcher().Search("");
                if (((IUpdateCollection)searchResult.Updates).Count == 0)
                {
                    DebugHandler.Write("No available updates found, exiting...",
                        DebugType.Info);
                }
                else
                {
                    foreach (IUpdate update in searchResult.Updates)
                    {
                        if (!update.IsInstalled)
                        {
                            DebugHandler.Write("Title: " + update.Title,
                                DebugType.Info);
                            DebugHandler.Write("Update Type: " + update.Type,
                                DebugType.Info);
                            DebugHandler.Write("Severity: " + update.MsrcSeverity,
                                DebugType.Info);
                            DebugHandler.Write("Mandatory?: " +
                                update.IsMandatory.ToString(), DebugType.Info);
                            // Category names are written to the console rather than through
                            // DebugHandler, each followed by a comma.
                            Console.Write("Categories: ");
                            foreach (object category in update.Categories)
                                Console.Write(((ICategory)category).Name + ", ");
                            DebugHandler.Write("", DebugType.Info);
                            DebugHandler.Write("", DebugType.Info);
                            if (update.IsMandatory)
                                ++requiredCount;
                            else
                                ++optionalCount;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Getting available windows updates");
            }
            jobject["required"] = requiredCount;
            jobject["optional"] = optionalCount;
            return jobject;
        }

        /// <summary>
        /// Reports the newest entry in the update history as a Unix timestamp, plus how many
        /// history entries share its calendar date. Both stay 0 when the history is empty or the
        /// query fails.
        /// </summary>
        private static JObject get_recent_windows_updates()
        {
            JObject jobject = new JObject();
            int latestDayCount = 0;
            long latestTimestamp = 0;
            try
            {
                List<DateTime> dateTimeList = new List<DateTime>();
                DebugHandler.Write("Searching for update history...",
                    DebugType.Info);
                IUpdateSearcher updateSearcher = new UpdateSessionClass().CreateUpdateSearcher();
                int totalHistoryCount = updateSearcher.GetTotalHistoryCount();
                if (totalHistoryCount > 0)
                {
                    // Loads the whole history in one query, from index 0 through the total count.
                    foreach (IUpdateHistoryEntry date in updateSearcher.QueryHistory(0,
                        totalHistoryCount))
                        dateTimeList.Add(date.Date);
                    // Sorts newest first so First() gives the latest date. Example: entries at
                    // 15:00 and 09:00 on one day plus one on the day before give a count of 2,
                    // with the 15:00 entry as the timestamp.
                    dateTimeList.Sort(((a, b) => b.CompareTo(a)));
                    DateTime d = dateTimeList.First();
                    foreach (DateTime dateTime in dateTimeList)
                    {
                        if (dateTime.Date.Equals(d.Date))
                            ++latestDayCount;
                    }
                    DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind
                        .Utc);
                    // Seconds between the newest entry converted to UTC and the UTC Unix epoch,
                    // converted to int and stored in the long field.
                    latestTimestamp = Convert.ToInt32((d.ToUniversalTime() - unixEpoch)
                        .TotalSeconds);
                }
            }
            catch (ManagementException ex)
            {
                DebugHandler.Write("Management Exception during windows update check: " +
                    ex.ToString(), DebugType.ERROR);
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Getting recent windows updates: " +
                    ex.ToString(), DebugType.ERROR);
            }
            jobject["count"] = latestDayCount;
            jobject["timestamp"] = latestTimestamp;
            return jobject;
        }

        /// <summary>
        /// Sets the notification level to disabled and saves it. ResultExt.TryAction wraps the work
        /// and any exception into a Result.
        /// </summary>
        private static CSharpFunctionalExtensions.Result DisableWindowsUpdates()
        {
            return ResultExt.TryAction(() =>
            {
                Log.Debug("Disabling automatic windows updates...");
                new AutomaticUpdatesClass() { Settings = {
                  NotificationLevel =
                    AutomaticUpdatesNotificationLevel.aunlDisabled
                } }.Settings.Save();
                Log.Information("Automatic windows updates disabled");
            }, true, "DisableWindowsUpdates");
        }

        /// <summary>
        /// Switches to scheduled installation and enables the service before saving, the
        /// combination that is_update_enabled reports as "wu_on". A failure is logged as a warning
        /// and stored in error_message for the next report.
        /// </summary>
        private static void enable_windows_updates()
        {
            DebugHandler.Write("Setting windows updates...", DebugType.Info);
            try
            {
                AutomaticUpdatesClass automaticUpdatesClass = new
                    AutomaticUpdatesClass();
                DebugHandler.Write("Old Schedule...", DebugType.Info);
                DebugHandler.Write("notification level: " + ((automaticUpdatesClass
                    .Settings.NotificationLevel).ToString()), DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
                automaticUpdatesClass.Settings.NotificationLevel =
                    AutomaticUpdatesNotificationLevel.aunlScheduledInstallation;
                automaticUpdatesClass.EnableService();
                // Save writes the changed level. Without it, the assignment above stays only on
                // this settings object.
                automaticUpdatesClass.Settings.Save();
                DebugHandler.Write("New Schedule...", DebugType.Info);
                DebugHandler.Write("notification level: " + ((automaticUpdatesClass
                    .Settings.NotificationLevel).ToString()), DebugType.Info);
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Enabling Windows Update Service: " + ex
                    .Message, DebugType.Warning);
                error_message = "Error enabling windows updates: " + ex.Message;
            }
        }

        /// <summary>
        /// Writes the scheduled-installation day and hour used outside Windows 10. day is cast
        /// straight to the install-day enum and hour is assigned as given, with no range checks
        /// here. An error is logged and stored in error_message.
        /// </summary>
        private static void set_schedule(int hour, int day)
        {
            DebugHandler.Write("Setting update schedule...", DebugType.Info);
            try
            {
                AutomaticUpdatesClass automaticUpdatesClass = new
                    AutomaticUpdatesClass();
                DebugHandler.Write("Old Schedule...", DebugType.Info);
                DebugHandler.Write("notification level: " + ((automaticUpdatesClass
                    .Settings.NotificationLevel).ToString()), DebugType.Info);
                DebugHandler.Write("schedule day: " + ((automaticUpdatesClass.Settings
                    .ScheduledInstallationDay).ToString()), DebugType.Info);
                DebugHandler.Write("schedule time" + automaticUpdatesClass.Settings
                    .ScheduledInstallationTime.ToString(), DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
                automaticUpdatesClass.Settings.ScheduledInstallationDay =
                    (AutomaticUpdatesScheduledInstallationDay)day;
                automaticUpdatesClass.Settings.ScheduledInstallationTime = hour;
                automaticUpdatesClass.Settings.Save();
                DebugHandler.Write("New Schedule...", DebugType.Info);
                DebugHandler.Write("notification level: " + ((automaticUpdatesClass
                    .Settings.NotificationLevel).ToString()), DebugType.Info);
                DebugHandler.Write("schedule day: " + ((automaticUpdatesClass.Settings
                    .ScheduledInstallationDay).ToString()), DebugType.Info);
                DebugHandler.Write("schedule time" + automaticUpdatesClass.Settings
                    .ScheduledInstallationTime.ToString(), DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Setting windows updates schedule: " +
                    ex.ToString(), DebugType.Warning);
                error_message = "Error setting Update: " + ex.Message;
            }
        }

        /// <summary>
        /// Writes the Windows 10 active-hours window to the same registry key that
        /// get_update_schedule reads. CreateSubKey opens the key, or creates it when missing. The
        /// numbers are passed as strings with DWord kind, and errors go to error_message.
        /// </summary>
        private static void set_active_hours(int start, int stop)
        {
            DebugHandler.Write("Setting active hours for Win 10...",
                DebugType.Info);
            try
            {
                using RegistryKey registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings");
                if (registryKey == null)
                    return;
                DebugHandler.Write("Old Schedule...", DebugType.Info);
                // A missing old value appears as "Not Found" in the log only.
                string oldStart = (registryKey.GetValue("ActiveHoursStart") ??
                    ("Not Found")).ToString();
                string oldEnd = (registryKey.GetValue("ActiveHoursEnd") ??
                    ("Not Found")).ToString();
                DebugHandler.Write("Start: " + oldStart, DebugType.Info);
                DebugHandler.Write("End: " + oldEnd, DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
                registryKey.SetValue("ActiveHoursStart", start.ToString(),
                    RegistryValueKind.DWord);
                registryKey.SetValue("ActiveHoursEnd", stop.ToString(),
                    RegistryValueKind.DWord);
                DebugHandler.Write("New Schedule...", DebugType.Info);
                DebugHandler.Write("Start: " + start.ToString(), DebugType.Info);
                DebugHandler.Write("End: " + stop.ToString(), DebugType.Info);
                DebugHandler.Write("", DebugType.Info);
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Setting windows updates active hours: " +
                    ex.Message, DebugType.ERROR);
                error_message = "Error active hours for Update: " + ex.Message;
            }
        }

        /// <summary>
        /// Report body sent by post_wpm_status. Json.NET serializes these public fields under their
        /// own names. A default instance has all fields null, and gather_data returns one on
        /// failure.
        /// </summary>
        public class wpm_status
        {
            public string windows_update;
            public JObject wu_schedule;
            public JObject wu_latest;
            public JObject wu_available;
            public string wu_error;
            public string uuid;
        }
    }
}
