/*
 * Turns trigger names into the '_trigger'-suffixed names sent with a device request. It also
 * writes one registry value per built-in trigger recording whether that trigger is enabled. A null
 * trigger list on the config selects the eight built-in names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaLia.Utils;
using Microsoft.Win32;
using Serilog;

namespace LanlaLia.Utils
{
    public static class TriggersUtils
    {
        private static readonly string[] Triggers =
        {
            "app_crash",
            "bsod",
            "defrag",
            "device_manager",
            "firewall",
            "low_hd_space",
            "no_av",
            "smart_failure"
        };

        public static List<string> BuildTriggers(List<string> list, InstallationConfig installationConfig)
        {
            try
            {
                var defaultTriggers = new List<string>(Triggers);

                var triggerReqs = new List<string>();

                // The choice depends on installationConfig.Triggers: when it is null the built-in
                // names are used, otherwise the list argument is, and 'bsod' becomes
                // 'bsod_trigger'.
                foreach (var trigger in installationConfig.Triggers == null ? defaultTriggers : list)
                {
                    triggerReqs.Add(trigger + "_trigger");
                }

                return triggerReqs;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting trigger settings: " + ex.Message);
            }

            // Reached only after an exception; returns the argument without suffixes.
            return list;
        }

        public static void SaveTriggers(InstallationConfig installationConfig)
        {
            try
            {
                if (installationConfig.Triggers == null) //Silently install is running or not upgraded, use defaults
                {
                    // In this branch every built-in trigger is written as the string 'True'.
                    foreach (var trigger in Triggers)
                    {
                        PeltaVio.RegistryHandler.write_key(trigger + "_trigger",
                            Triggers.Contains(trigger).ToString(), RegistryValueKind.String);
                    }
                }
                else
                {
                    // Only built-in names are written: a config entry outside them gets no value,
                    // and a built-in name missing from the list is written as 'False'.
                    foreach (var trigger in Triggers)
                    {
                        PeltaVio.RegistryHandler.write_key(trigger + "_trigger",
                            installationConfig.Triggers.Contains(trigger).ToString(), RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving trigger settings: " + ex.Message);
            }
        }
    }
}
