/*
 * Declares the persisted-state contract implemented by BrinefenRegistryServiceNew, extending
 * IBrinefenRegistryService with paired getters and setters. Every member returns a Result, so a
 * missing or unreadable value reaches callers as a failure instead of an exception.
 */
using System;

using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services.Triggers;
using ZenveVia.Common.Tools;
using CSharpFunctionalExtensions;

namespace Jalmetec.Service.Services
{
    public interface IBrinefenRegistryServiceNew : IBrinefenRegistryService
    {
        #region IBrinefenRegistryServiceNew Members

        Result<bool> GetWindowsUpdateServiceWasDisabled();

        Result SetWindowsUpdateServiceWasDisabled(bool value);

        Result<WindowsPatchPolicy> GetWindowsPatchPolicy(WindowsPatchPolicy policy);

        Result SetWindowsPatchPolicy(WindowsPatchPolicy policy);

        Result<DateTime> GetWindowsPatchPolicyStartTick(WindowsPatchPolicy policy);

        Result SetWindowsPatchPolicyStartTick(WindowsPatchPolicy policy, DateTime startTick);

        Result<DateTime> GetWindowsPatchPolicyEndTick(WindowsPatchPolicy policy);

        Result SetWindowsPatchPolicyEndTick(WindowsPatchPolicy policy, DateTime endTick);

        /// <summary>
        /// The flag is nullable because BrinefenRegistryServiceNew stores an unset flag as an empty
        /// value and reads it back as null.
        /// </summary>
        Result<(bool? uninstallCodeEnabled, string uninstallCode)> GetUninstallCode();

        Result SetUninstallCode(bool? uninstallCodeEnabled, string uninstallCode);

        Result<bool> GetTriggerPreviousStatus(Trigger trigger);

        Result SetTriggerPreviousStatus(Trigger trigger);

        Result<DateTime> GetPreviousAppCrashCheckTime();

        Result SetPreviousAppCrashCheckTime(DateTime lastAppCrashCheckTime);

        Result<DateTime> GetPreviousAppCrashDate();

        Result SetPreviousAppCrashDate(DateTime lastCrashDate);

        Result<bool> GetTriggerWindowEnabled(string triggerName);

        Result SetTriggerWindowEnabled(string triggerName, bool value);

        Result<BrinefenOptions> GetBrinefenOptions();

        Result SetBrinefenOptions(BrinefenOptions brinefenOptions);

        /// <summary>
        /// Values are keyed by the log's date and suffix, so each day and log kind keeps its own
        /// last line.
        /// </summary>
        Result<string> GetLastLogLineByDay(LogNameWithPath logNameWithPath);
        Result SetLastLogLineByDay(LogNameWithPath logNameWithPath, string logLine);
        /// <summary>
        /// BrinefenRegistryServiceNew returns a successful null here when nothing has been stored
        /// yet.
        /// </summary>
        Result<RemoteApplication[]> GetRemoteApps();
        /// <summary>
        /// The parameter named brinefenOptions receives the remote application array, which is
        /// stored as JSON.
        /// </summary>
        Result SetRemoteApps(RemoteApplication[] brinefenOptions);

        #endregion
    }
}
