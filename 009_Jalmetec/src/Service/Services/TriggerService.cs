using Jalmetec.Service.ClientCommunication;
using PeltaVio;
using Microsoft.Win32;
using System;

namespace Jalmetec.Service.Services
{
    public interface ITriggerService {
        void CheckTriggers(bool isFullCheck);
    }

    /// <summary>
    /// Monitors device triggers that are found in storage service
    /// </summary>
    public class TriggerService : ITriggerService
    {
        private readonly IClientNotifier notifier;
        private readonly IAVDetectorService avDetectorService;
        private readonly IStorageService storageService;

        public TriggerService(IClientNotifier notifier, IAVDetectorService avDetectorService, IStorageService storageService)
        {
            this.notifier = notifier;
            this.avDetectorService = avDetectorService;
            this.storageService = storageService;
        }

        /// <summary>
        /// Check for trigger state
        /// </summary>
        public void CheckTriggers(bool isFullCheck)
        {
            try
            {
                SyncProgressService.Current.SetStatus("Device Triggers", true);

                // Gets a true/false if we found an alert; the details are kept in TriggerMonitor
                Boolean trigger_detected = TriggerMonitor.checkTriggers(isFullCheck, avDetectorService, storageService);
                string messageId = TriggerMonitor.get_trigger_messageId();
                string triggerType = TriggerMonitor.get_trigger_type();
                string triggerDisplayName = TriggerMonitor.get_trigger_display_name(triggerType);

                // An alert is raised only when a trigger was detected and a message id came back;
                // an empty id skips the popup.
                if (trigger_detected && messageId != "")
                {
                    DebugHandler.write_debug("Alerts found. Check if alert window allowed...", DebugType.INFO);
                    // Do not show alert if specified by StorageService.Current.Settings.
                    //Make sure we don't show duplicate alerts within 1 day
                    if (!StorageService.Current.Settings.AlertLimiter && check_trigger_spam()) {
                        DebugHandler.write_debug("Showing trigger alert window", DebugType.INFO);
                        notifier.TriggerAlert(messageId, triggerType, triggerDisplayName, Convert.ToInt32(TriggerMonitor.trigger_id));
                    }
                }

                SyncProgressService.Current.SetStatus("Trigger Check End", true);
            }
            catch (Exception _err)
            {
                // Any failure is logged and swallowed, so one bad trigger check never breaks the
                // sync, but the end status is then not set.
                DebugHandler.write_debug("Trigger Checks: " + _err.Message, DebugType.ERROR);
            }
        }

        /// <summary>
        /// Check that only 1 popup per day is used.
        /// </summary>
        private bool check_trigger_spam()
        {

            try
            {
                // A missing or unparsable last_alert value leaves DateTime.MinValue, so the popup
                // is allowed.
                DateTime last_alert = DateTime.MinValue;
                try
                {
                    //has it been more than a day since last check
                    string lalert = RegistryHandler.read_key("last_alert", "");
                    last_alert = Convert.ToDateTime(lalert);
                }
                catch (Exception)
                {
                    last_alert = Convert.ToDateTime(null);
                }


                DateTime now = DateTime.Now;
                DebugHandler.write_debug("Last known alert time: " + last_alert.ToString(), DebugType.INFO);
                //Compare calendar dates as DateTime object is precise to the millisecond
                if ((now.Date - last_alert.Date).TotalDays < 1) {
                    DebugHandler.write_debug("no trigger because less than a day: " + (now - last_alert).TotalDays.ToString(), DebugType.INFO);
                    return false;
                }
                //Set and update registry key
                RegistryHandler.write_key("last_alert", now.ToString(), RegistryValueKind.String);
            }
            catch (Exception _err) {
                // A registry failure here is logged and still allows the popup, since true is
                // returned.
                Serilog.Log.Error(_err, "Jalmetec - Trigger Spam Check Error");
            }

            return true;
        }
    }
}
