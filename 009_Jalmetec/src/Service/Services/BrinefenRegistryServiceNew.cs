/*
 * Persists agent state as registry values under ProductKey beneath RootKey, both inherited from
 * the base class. Every outcome is returned as a CSharpFunctionalExtensions Result instead of an
 * exception. The public members are thin get/set pairs: each picks a subkey path and a value name,
 * then delegates to private static helpers. Readers open the key; writers create it. The helpers
 * convert values through bool.Parse, DateTime parsing or JSON, and log problems. Patch policies,
 * trigger statuses and log lines sit in the child subkeys WindowsPatchPolicies, TriggerStatuses
 * and LogLines. Other values sit directly under ProductKey, and each getter must parse the exact
 * format its setter wrote.
 */
using System;
using System.Globalization;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services.Triggers;
using Microsoft.Win32;
using Newtonsoft.Json;
using ZenveVia.Common.Tools;
using CSharpFunctionalExtensions;
using Serilog;

namespace Jalmetec.Service.Services
{
    public class BrinefenRegistryServiceNew : BrinefenRegistryService, IBrinefenRegistryServiceNew
    {
        /// <summary>
        /// Registry subkey and value names; renaming any of them leaves values already stored under
        /// the old name unread.
        /// </summary>
        private const string WindowsUpdateServiceWasDisabledKey = "WindowsUpdateServiceWasDisabled";
        private const string WindowsUpdatePoliciesKey = "WindowsPatchPolicies";
        /// <summary>
        /// Appended to a policy id to form sibling value names in the policies subkey, so id "p1"
        /// stores its JSON as "p1" and its ticks as "p1_StartTick" and "p1_EndTick".
        /// </summary>
        private const string WindowsUpdatePolicyStartTickPostfix = "_StartTick";
        private const string WindowsUpdatePolicyEndTickPostfix = "_EndTick";
        private const string UninstallCodeEnabledKey = "PolicyUninstallCodeEnabled";
        private const string UninstallCodeKey = "PolicyUninstallCode";
        private const string TriggerStatusesKey = "TriggerStatuses";
        private const string PreviousAppCrashCheckTime = "last_app_crash_check";
        private const string PreviousAppCrashDate = "last_app_crash";
        private const string BrinefenOptionsKey = "BrinefenOptions";
        private const string LogLinesKey = "LogLines";
        private const string RemoteAppsKey = "remote_apps";

        public BrinefenRegistryServiceNew(string productKey = null, string zenveViaKey = null, RegistryKey registryRootKey = null)
            : base(productKey, zenveViaKey, registryRootKey)
        {

        }

        #region BrinefenRegistryServiceNew Members

        public Result<bool> GetWindowsUpdateServiceWasDisabled()
        {
            return GetBool(RootKey, ProductKey, WindowsUpdateServiceWasDisabledKey);
        }

        public Result SetWindowsUpdateServiceWasDisabled(bool value)
        {
            return SetBool(RootKey, ProductKey, WindowsUpdateServiceWasDisabledKey, value);
        }

        /// <summary>
        /// Only policy.Id is used from the argument. A missing subkey or value yields a failure,
        /// and a stored string is handed to JsonSafeConvert, whose Result is returned as is.
        /// </summary>
        public Result<WindowsPatchPolicy> GetWindowsPatchPolicy(WindowsPatchPolicy policy)
        {
            try
            {
                var policiesKey = $"{ProductKey}\\{WindowsUpdatePoliciesKey}";
                using (var policiesSubKey = RootKey.OpenSubKey(policiesKey))
                {
                    if (policiesSubKey == null)
                    {
                        return Result.Failure<WindowsPatchPolicy>("policiesSubKey is null");
                    }
                    var result = policiesSubKey.GetValue(policy.Id);
                    
                    return result != null ?
                           JsonSafeConvert.SafeDeserialize<WindowsPatchPolicy>(result.ToString()) :
                           Result.Failure<WindowsPatchPolicy>("Policy val doesn't exist");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while reading windows patch policies from brinefen registry settings");
                return Result.Failure<WindowsPatchPolicy>(e.Message);
            }
        }

        public Result SetWindowsPatchPolicy(WindowsPatchPolicy policy)
        {
            try
            {
                var policiesKey = $"{ProductKey}\\{WindowsUpdatePoliciesKey}";
                // CreateSubKey creates the policies subkey on first write; a policy with an
                // existing id overwrites the earlier JSON.
                using (var policiesSubKey = RootKey.CreateSubKey(policiesKey))
                {
                    if (policiesSubKey == null)
                    {
                        return Result.Failure("policiesSubKey is null");
                    }
                    policiesSubKey.SetValue(policy.Id, JsonConvert.SerializeObject(policy));
                    return Result.Success();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while reading windows patch policies from brinefen registry settings");
                return Result.Failure(e.Message);
            }
        }

        /// <summary>
        /// No parse function is passed, so the stored text is read back with DateTime.Parse in the
        /// current culture. The matching setter stores the DateTime itself.
        /// </summary>
        public Result<DateTime> GetWindowsPatchPolicyStartTick(WindowsPatchPolicy policy)
        {
            return GetDateTime(
                RootKey,
                $"{ProductKey}\\{WindowsUpdatePoliciesKey}",
                $"{policy.Id}{WindowsUpdatePolicyStartTickPostfix}");
        }

        public Result SetWindowsPatchPolicyStartTick(WindowsPatchPolicy policy, DateTime startTick)
        {
            return SetDateTime(
                RootKey,
                $"{ProductKey}\\{WindowsUpdatePoliciesKey}",
                $"{policy.Id}{WindowsUpdatePolicyStartTickPostfix}",
                startTick);
        }

        public Result<DateTime> GetWindowsPatchPolicyEndTick(WindowsPatchPolicy policy)
        {
            return GetDateTime(
                RootKey,
                $"{ProductKey}\\{WindowsUpdatePoliciesKey}",
                $"{policy.Id}{WindowsUpdatePolicyEndTickPostfix}");
        }

        public Result SetWindowsPatchPolicyEndTick(WindowsPatchPolicy policy, DateTime endTick)
        {
            return SetDateTime(
                RootKey,
                $"{ProductKey}\\{WindowsUpdatePoliciesKey}",
                $"{policy.Id}{WindowsUpdatePolicyEndTickPostfix}",
                endTick);
        }

        /// <summary>
        /// Reads the nullable enabled flag and the code string separately and joins them into one
        /// tuple result through Merge.
        /// </summary>
        public Result<(bool? uninstallCodeEnabled, string uninstallCode)> GetUninstallCode()
        {
            return GetNullableBool(RootKey, ProductKey, UninstallCodeEnabledKey)
                .Merge(GetString(RootKey, ProductKey, UninstallCodeKey));
        }

        public Result SetUninstallCode(bool? uninstallCodeEnabled, string uninstallCode)
        {
            // Both setters run before Combine sees their results, so one may be written even when
            // the other fails; the combined result fails if either does.
            return Result.Combine(
                SetNullableBool(RootKey, ProductKey, UninstallCodeEnabledKey, uninstallCodeEnabled),
                SetString(RootKey, ProductKey, UninstallCodeKey, uninstallCode));
        }

        public Result<bool> GetTriggerPreviousStatus(Trigger trigger)
        {
            return GetBool(RootKey, $"{ProductKey}\\{TriggerStatusesKey}", trigger.Key);
        }

        public Result SetTriggerPreviousStatus(Trigger trigger)
        {
            // Only an AlertedTrigger is recorded as true; every other Trigger type stores false
            // under its Key.
            var newStatus = trigger is AlertedTrigger;
            return SetBool(RootKey, $"{ProductKey}\\{TriggerStatusesKey}", trigger.Key, newStatus);
        }

        public Result<DateTime> GetPreviousAppCrashCheckTime()
        {
            return GetDateTime(RootKey, ProductKey, PreviousAppCrashCheckTime);
        }

        public Result SetPreviousAppCrashCheckTime(DateTime lastAppCrashCheckTime)
        {
            return SetDateTime(
                RootKey,
                ProductKey,
                PreviousAppCrashCheckTime,
                lastAppCrashCheckTime,
                time => time.ToString("O"));
        }

        public Result<DateTime> GetPreviousAppCrashDate()
        {
            return GetDateTime(
                RootKey,
                ProductKey,
                PreviousAppCrashDate,
                s => DateTime.ParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None));
        }

        public Result SetPreviousAppCrashDate(DateTime lastCrashDate)
        {
            return SetDateTime(RootKey, ProductKey, PreviousAppCrashDate, lastCrashDate, date => date.ToString("yyyyMMdd"));
        }


        public Result<bool> GetTriggerWindowEnabled(string triggerName)
        {
            // The trigger name is used directly as a value name under ProductKey, so it shares
            // that namespace with the constants above.
            return GetBool(RootKey, ProductKey, triggerName);
        }

        public Result SetTriggerWindowEnabled(string triggerName, bool value)
        {
            return SetBool(RootKey, ProductKey, triggerName, value);
        }

        public Result<BrinefenOptions> GetBrinefenOptions()
        {
            return GetJson<BrinefenOptions>(RootKey, ProductKey, BrinefenOptionsKey);
        }

        public Result SetBrinefenOptions(BrinefenOptions brinefenOptions)
        {
            return SetJson(RootKey, ProductKey, BrinefenOptionsKey, brinefenOptions);
        }

        /// <summary>
        /// Formats the date as yyyy-MM-dd, then an underscore, then the suffix with every dot
        /// removed. A ".log" suffix gives "&lt;day&gt;_log", so one last line is kept per day and
        /// suffix.
        /// </summary>
        private static string GetLogLineKey(LogNameWithPath logNameWithPath)
        {
            return $"{logNameWithPath.Date:yyyy-MM-dd}_{logNameWithPath.LogSuffix.Replace(".", "")}";
        }
        
        public Result<string> GetLastLogLineByDay(LogNameWithPath logNameWithPath)
        {
            return GetString(
                RootKey,
                $"{ProductKey}\\{LogLinesKey}", 
                GetLogLineKey(logNameWithPath));
        }

        public Result SetLastLogLineByDay(LogNameWithPath logNameWithPath, string logLine)
        {
            return SetString(
                RootKey, 
                $"{ProductKey}\\{LogLinesKey}", 
                GetLogLineKey(logNameWithPath), logLine);
        }


        public Result<RemoteApplication[]> GetRemoteApps()
        {
            // allowNoValue is true, so a missing value returns success with a null array rather
            // than a failure.
            return GetJson<RemoteApplication[]>(RootKey, ProductKey, RemoteAppsKey, true);
        }

        public Result SetRemoteApps(RemoteApplication[] remoteApps)
        {
            return SetJson(RootKey, ProductKey, RemoteAppsKey, remoteApps);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A missing subkey or value is a failure. The stored text goes through bool.Parse, which
        /// accepts "True"/"False" in any case; anything else throws and is turned into a failure.
        /// </summary>
        private static Result<bool> GetBool(RegistryKey rootKey, string keyStr, string name)
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr))
                {
                    if(key?.GetValue(name) == null)
                    {
                        Log.Warning("key: {key} or value: {valueName} null", keyStr, name);
                        return Result.Failure<bool>($"key: {keyStr} or value: {name} null");
                    }
                    return Result.Success(
                        bool.Parse(key.GetValue(name).ToString()));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while reading {name} from brinefen registry settings", name);
                return Result.Failure<bool>(e.Message);
            }
        }

        private static Result SetBool(RegistryKey rootKey, string keyStr, string name, bool value)
        {
            try
            {
                // Opens the subkey writable, creating any missing levels. A bool is stored by
                // SetValue as its text "True" or "False", which GetBool parses back.
                using (var key = rootKey.CreateSubKey(keyStr, true))
                {
                    key.SetValue(name, value);
                    return Result.Success();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while writing {value} to {name} of brinefen registry settings", value, name);
                return Result.Failure(e.Message);
            }
        }

        /// <summary>
        /// Unlike GetBool, only a missing subkey is a failure; a missing or empty value reads as a
        /// successful null.
        /// </summary>
        private static Result<bool?> GetNullableBool(RegistryKey rootKey, string keyStr, string name)
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr))
                {
                    if (key == null)
                    {
                        Log.Warning("key: {key} null", keyStr, name);
                        return Result.Failure<bool?>($"key: {keyStr} null");
                    }

                    if (key.GetValue(name) == null || key.GetValue(name).ToString() == "")
                    {
                        return Result.Success<bool?>(null);
                    }

                    return Result.Success<bool?>(
                        bool.Parse(key.GetValue(name).ToString()));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while reading {name} from brinefen registry settings", name);
                return Result.Failure<bool?>(e.Message);
            }
        }

        private static Result SetNullableBool(RegistryKey rootKey, string keyStr, string name, bool? value)
        {
            try
            {
                using (var key = rootKey.CreateSubKey(keyStr, true))
                {
                    if(value.HasValue)
                    {
                        key.SetValue(name, value);
                    }
                    else
                    {
                        // An empty string marks "no value", matching the empty-string check in
                        // GetNullableBool.
                        key.SetValue(name, "");
                    }
                    
                    return Result.Success();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while writing {value} to {name} of brinefen registry settings", value, name);
                return Result.Failure(e.Message);
            }
        }

        private static Result<DateTime> GetDateTime(RegistryKey rootKey, string keyStr, string name, Func<string, DateTime> parseFunc = null)
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr))
                {
                    // parseFunc lets callers pair this with a custom SetDateTime format; without
                    // one, DateTime.Parse reads the text.
                    if (key?.GetValue(name) == null)
                    {
                        Log.Warning("key: {key} or value: {valueName} null", keyStr, name);
                        return Result.Failure<DateTime>($"key: {keyStr} or value: {name} null");
                    }
                    return Result.Success(
                        parseFunc != null ? parseFunc(key.GetValue(name).ToString()) : DateTime.Parse(key.GetValue(name).ToString()));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while reading {name} from brinefen registry settings", name);
                return Result.Failure<DateTime>(e.Message);
            }
        }

        private static Result SetDateTime(RegistryKey rootKey, string keyStr, string name, DateTime value, Func<DateTime, string> serializeFunc = null)
        {
            try
            {
                using (var key = rootKey.CreateSubKey(keyStr, true))
                {
                    // With no serializeFunc, or one returning null, the DateTime itself is passed
                    // to SetValue.
                    object serializeVal = serializeFunc?.Invoke(value);
                    if (serializeVal == null) serializeVal = value;
                        
                    key.SetValue(name, serializeVal);
                    return Result.Success();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while writing {value} to {name} of brinefen registry settings", value, name);
                return Result.Failure(e.Message);
            }
        }

        /// <summary>
        /// The class constraint lets a missing value be returned as a successful null when
        /// allowNoValue is set. Otherwise the stored string is deserialized with JsonConvert.
        /// </summary>
        private static Result<T> GetJson<T>(RegistryKey rootKey, string keyStr, string name, bool allowNoValue = false)
           where T : class
        {
            try
            {
                using (var key = rootKey.OpenSubKey(keyStr))
                {
                    if (key?.GetValue(name) == null)
                    {
                        if(allowNoValue) return Result.Success<T>(null);
                        Log.Warning("key: {key} or value: {valueName} null", keyStr, name);
                        return Result.Failure<T>($"key: {keyStr} or value: {name} null");
                    }
                    return Result.Success(JsonConvert.DeserializeObject<T>(key.GetValue(name).ToString()));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while reading {name} from brinefen registry settings", name);
                return Result.Failure<T>(e.Message);
            }
        }

        private static Result SetJson(RegistryKey rootKey, string keyStr, string name, object value)
        {
            try
            {
                using (var key = rootKey.CreateSubKey(keyStr, true))
                {
                    // Any object is serialized to a JSON string value; a null argument is stored
                    // as the text "null".
                    key.SetValue(name, JsonConvert.SerializeObject(value));
                    return Result.Success();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while writing {value} to {name} of brinefen registry settings", value, name);
                return Result.Failure(e.Message);
            }
        }
        #endregion Helpers
    }
}
