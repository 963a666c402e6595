using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Jalmetec.Contracts.Models;
using Jalmetec.Contracts.Models.OsPatching;
using Jalmetec.Contracts.Models.ResourceMonitoring;
using Jalmetec.Contracts.Models.SystemInfo;
using Jalmetec.Contracts.Models.WatchdogConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalmetec.Tests
{
    public class ContractsTests
    {
        // A device policy as the server sends it; the enum values are filled in by each test.
        private const string PolicyTemplate = @"{
  ""active"": true,
  ""uuid"": ""0f8e0b2c-1d2e-4f00-9a00-000000000001"",
  ""customer_name"": ""Dana"",
  ""brinefen_options"": {
    ""system_tray_hover_text"": ""Help desk"",
    ""os_patch_management"": { ""v1"": { ""os_patch_policies"": [ {
      ""policy_id"": ""p1"",
      ""schedule_settings"": { ""freq"": FREQ, ""byday"": ""MO,TH"", ""interval"": ""1"",
                               ""window"": { ""start"": ""08:30"", ""end"": ""17:00"" } },
      ""reboot_settings"": { ""message"": ""Rebooting"", ""if_needed"": REBOOT, ""reboot_at"": ""23:15"" },
      ""rules"": [ { ""type"": ""Kb"", ""value"": ""KB5001"", ""action"": ""Ignore"" } ] } ] } },
    ""event_log"": [ { ""name"": ""System errors"", ""queries"": [
      { ""event_id"": ""41"", ""log_name"": ""System"", ""severity"": SEVERITY },
      { ""event_id"": ""%"", ""severity"": ""%"" } ] } ],
    ""process_monitors"": [ { ""id"": 7, ""name"": ""Agent"", ""alert_if"": ALERTIF,
      ""response"": { ""resolve_alert"": true, ""response_action"": ACTION, ""wait_minutes"": 5 },
      ""processes"": [ { ""name"": ""agent.exe"", ""kill_restart"": true } ] } ],
    ""system_tray_menu_items"": [ { ""id"": 1, ""title"": ""Request"", ""menu_type"": ""contact_form"",
      ""contact_form_policy"": { ""id"": 3, ""title"": ""Ask us"", ""require_name"": true, ""field_requirements"": FIELDS } } ],
    ""emsisoft_scan_schedules"": [ { ""id"": ""s1"", ""freq"": EMSIFREQ, ""scan_type"": ""quick"", ""week_day"": ""2"",
      ""day_hour"": ""13"", ""quarantine"": ""1"", ""silent"": ""0"" } ],
    ""windows_defender_policy"": { ""anti_malware"": true, ""cloud_protection"": 2, ""pua_detect_block"": ""Audit"" },
    ""low_hd_thresholds"": [ { ""drive"": ""C:"", ""kind"": ""Percent"", ""value"": 10.5 } ]
  }
}";

        // A null value leaves the key out of the document.
        private static Device Read(string freq, string reboot, string severity, string alertIf, string action, string fields, string emsiFreq)
        {
            var json = PolicyTemplate.Replace("EMSIFREQ", emsiFreq ?? "null").Replace("FREQ", freq ?? "null").Replace("REBOOT", reboot ?? "null")
                .Replace("SEVERITY", severity ?? "null").Replace("ALERTIF", alertIf ?? "null").Replace("ACTION", action ?? "null")
                .Replace("FIELDS", fields ?? "null");
            var document = JObject.Parse(json);
            foreach (var missing in document.Descendants().OfType<JProperty>().Where(p => p.Value.Type == JTokenType.Null).ToList())
            {
                missing.Remove();
            }
            return JsonConvert.DeserializeObject<Device>(document.ToString());
        }

        // The service hands the device to the tray app over WCF, which serializes it with the
        // DataContractSerializer.
        private static Device OverWcf(Device device)
        {
            var serializer = new DataContractSerializer(typeof(Device));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, device);
                stream.Position = 0;
                return (Device)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void APolicyWithKnownValuesReadsThroughTheConvertersAndCrossesWcf()
        {
            var read = Read(@"""WEEKLY""", @"""IfNeeded""", @"""Error""", @"""NotRunning""", @"""Restart""",
                @"""EmailOrPhoneNumber""", @"""weekly""");
            Assert.Equal(CloudProtection.Advanced, read.BrinefenOptionStorage.WindowsDefenderPolicy.CloudProtection);
            Assert.Equal(PuaDetectBlock.Audit, read.BrinefenOptionStorage.WindowsDefenderPolicy.PuaDetectBlock);
            var options = OverWcf(read).BrinefenOptionStorage;

            var patchPolicy = options.OsPatchManagement.V1.OsPatchPolicies.Single();
            Assert.Equal(Freq.Weekly, patchPolicy.Schedule.Freq);
            Assert.Equal(new TimeSpan(8, 30, 0), patchPolicy.Schedule.Window.Start);
            Assert.Equal(new TimeSpan(17, 0, 0), patchPolicy.Schedule.Window.End);
            Assert.Equal(WindowsPatchRebootType.IfNeeded, patchPolicy.RebootSettings.Type);
            Assert.Equal(new TimeSpan(23, 15, 0), patchPolicy.RebootSettings.RebootAt);
            Assert.Equal(OsPatchRuleAction.Ignore, patchPolicy.Rules.Single().Action);

            var queries = options.EventLogPolicies.Single().Queries.ToList();
            Assert.Equal(EventLogSeverity.Error, queries[0].Severity);
            Assert.Equal(EventLogSeverity.Undefined, queries[1].Severity);
            Assert.Equal("%", queries[0].Source);

            var monitor = options.ProcessMonitors.Single();
            Assert.Equal(ProcessServiceState.NotRunning, monitor.AlertIf);
            Assert.Equal(ResponseAction.Restart, monitor.Response.ResponseAction);

            var form = options.SystemTrayMenuItems.Single().ContactFormPolicy;
            Assert.Equal(RequestFormFieldRequirements.EitherRequired, form.OtherFieldRequirements);
            Assert.Equal("Ask us", form.Name);

            var scan = options.EmsisoftScanSchedules.Single();
            Assert.Equal(EmsisoftScanSchedule.ScanFrequency.Weekly, scan.Frequency);
            Assert.Equal(EmsisoftScanSchedule.ScanType.Quick, scan.Type);
            Assert.Equal(13, scan.DayHour);
            Assert.True(scan.Quarantine);
            Assert.False(scan.Silent);

            Assert.Equal(ThresholdKind.Percent, options.LowHddSpaceThresholds.Single().Kind);
        }

        [Fact]
        public void UnknownEnumValuesFallBackToTheirZeroMemberAndStillCrossWcf()
        {
            var device = OverWcf(Read(@"""fortnightly""", @"""sometimes""", @"""Catastrophic""", @"""Sleeping""", @"""Explode""",
                @"""CarrierPigeon""", @"""yearly"""));
            var options = device.BrinefenOptionStorage;

            var patchPolicy = options.OsPatchManagement.V1.OsPatchPolicies.Single();
            Assert.Equal(Freq.None, patchPolicy.Schedule.Freq);
            Assert.Equal(WindowsPatchRebootType.None, patchPolicy.RebootSettings.Type);
            Assert.Equal(EventLogSeverity.Undefined, options.EventLogPolicies.Single().Queries.First().Severity);
            Assert.Equal(ProcessServiceState.Unknown, options.ProcessMonitors.Single().AlertIf);
            Assert.Equal(ResponseAction.None, options.ProcessMonitors.Single().Response.ResponseAction);
            Assert.Equal(RequestFormFieldRequirements.None, options.SystemTrayMenuItems.Single().ContactFormPolicy.OtherFieldRequirements);
            // The Emsisoft converter gives up on the whole schedule, and the policy reads on.
            Assert.Null(options.EmsisoftScanSchedules.Single());
            Assert.Equal(10.5m, options.LowHddSpaceThresholds.Single().Value);
        }

        [Fact]
        public void MissingEnumValuesReadAsZeroOrNullAndStillCrossWcf()
        {
            var read = Read(null, null, null, null, null, null, null);
            Assert.Null(read.BrinefenOptionStorage.WindowsDefenderPolicy.SmartScreen);
            var options = OverWcf(read).BrinefenOptionStorage;

            var patchPolicy = options.OsPatchManagement.V1.OsPatchPolicies.Single();
            Assert.Equal(Freq.None, patchPolicy.Schedule.Freq);
            Assert.Equal(EventLogSeverity.Undefined, options.EventLogPolicies.Single().Queries.First().Severity);
            Assert.Equal(ProcessServiceState.Unknown, options.ProcessMonitors.Single().AlertIf);
            Assert.Null(options.SystemTrayMenuItems.Single().ContactFormPolicy.OtherFieldRequirements);
            Assert.Equal(EmsisoftScanSchedule.ScanFrequency.None, options.EmsisoftScanSchedules.Single().Frequency);
        }

        [Fact]
        public void AScheduleWithMoreFieldsThanTheClassIsReadWhole()
        {
            var scan = JsonConvert.DeserializeObject<EmsisoftScanSchedule>(@"{ ""name"": ""Nightly"", ""created"": ""today"",
                ""id"": ""s1"", ""freq"": ""daily"", ""scan_type"": ""malware"", ""week_day"": ""0"", ""day_hour"": ""2"",
                ""quarantine"": ""0"", ""silent"": ""1"" }");
            Assert.Equal(2, scan.DayHour);
            Assert.True(scan.Silent);
        }

        [Fact]
        public void DiskSpaceReadsBackOverWcfAndJson()
        {
            var space = new SystemInformation { SystemDiskSpace = new SpaceInfo(500107862016, 250053931008) };
            var serializer = new DataContractSerializer(typeof(SystemInformation));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, space);
                stream.Position = 0;
                Assert.Equal("465", ((SystemInformation)serializer.ReadObject(stream)).SystemDiskSpace.SizeGb);
            }
            var json = JsonConvert.DeserializeObject<SpaceInfo>(JsonConvert.SerializeObject(space.SystemDiskSpace));
            Assert.Equal(("465", "232", 50), (json.SizeGb, json.FreeGb, json.FreePercent));
        }
    }
}
