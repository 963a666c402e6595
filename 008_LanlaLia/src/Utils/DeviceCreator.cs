/*
 * Gathers installed applications, trigger names, customer fields and the machine UUID into a
 * device request. When needed it first asks a second endpoint for the policy that applies to a
 * customer and folder. It then posts the request as JSON and returns the parsed response in a
 * Result. Any exception along the way, including HTTP errors and cancellations from the policy
 * lookup, is logged and becomes a failed Result carrying the exception message. The request
 * classes ignore null members, so any name or id left null is left out of the JSON body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Flurl;
using Flurl.Http;
using LanlaLia.Utils;
using Jalmetec.Service.Services;
using Newtonsoft.Json;
using Serilog;
using Brinefen.Service.Services;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;

namespace LanlaLia.Utils
{
    public static class DeviceCreator
    {
        public static async Task<Result<CreateDeviceResponse>> CreateDevice(InstallationConfig installationConfig)
        {
            try
            {
                var registryService = new BrinefenRegistryService();

                var infoService = new InstalledApplicationsService();
                var apps = infoService.GetInstalledApplications();

                var device = new CreateDeviceRequestDeviceInfo
                {
                    customer_company_name = installationConfig.CompanyName,
                    customer_name = installationConfig.CustomerName,
                    customer_email = installationConfig.CustomerEmail,
                    customer_installed = installationConfig.CustomerFacing,
                    customer_phone_number = installationConfig.CustomerPhone,
                    
                    requestable_alerts = TriggersUtils.BuildTriggers(installationConfig.Triggers, installationConfig),
                    applications = apps,
                    language = installationConfig.Language,
                    agent_type = "windows"
                };

                // Tap runs only on a successful lookup; a failed or blank UUID leaves
                // computer_uuid null, so it is not sent.
                registryService.GetComputerUuid().Tap(computerUuid =>
                {
                    if (!string.IsNullOrWhiteSpace(computerUuid))
                    {
                        device.computer_uuid = computerUuid;
                    }
                });

                // Lifted int? comparisons: a null id compares false, so null, zero and negative
                // ids are all left unset.
                if (installationConfig.CustomerId > 0)
                    device.customer_id = installationConfig.CustomerId;
                if (installationConfig.PolicyId > 0)
                    device.policy_id = installationConfig.PolicyId;
                // A folder is sent only together with a customer id. When both are positive, the
                // looked-up policy replaces any PolicyId from the config. With CustomerId 5,
                // FolderId 9 and PolicyId 3, the request carries folder 9 and whatever policy the
                // lookup returns for customer 5 and folder 9, possibly null, not 3. With FolderId
                // 9 and no customer id, no folder is sent.
                if (installationConfig.FolderId > 0)
                {
                    // Try and use folder-only install endpoints, where possible.
                    if (installationConfig.CustomerId > 0)
                    {
                        device.folder_id = installationConfig.FolderId;
                        device.policy_id = await GetPolicyId(installationConfig).ConfigureAwait(false);
                    }
                }

                // A top-level customer name is sent only when no customer id identifies an
                // existing customer; otherwise it is null and left out.
                var customerName = installationConfig.CustomerId > 0 ? null : installationConfig.CustomerName;

                var request = new CreateDeviceRequest
                {
                    customer_name = customerName,
                    shop_api_key = installationConfig.ApiKey,
                    device = device
                };

                Log.Debug(
                    "Create-Device request: {{computer_uuid: {computer_uuid}, customer: {customer}, policy: {policy}, folder: {folder}}}",
                    device.computer_uuid, device.customer_id, device.policy_id, device.folder_id);

                var baseUrlToUse = installationConfig.Url.ToString();

                // Cancels the post and the response read after 100 seconds. The lookup in
                // GetPolicyId has its own 100-second token, so the two calls can take up to 200
                // seconds together.
                using var timeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(100));

                var createDeviceResponse = await baseUrlToUse.AppendPathSegment("/device_api/device")
                    .PostJsonAsync(request, timeoutToken.Token).ReceiveJson<CreateDeviceResponse>().ConfigureAwait(false);

                Log.Information("Create-Device response: {@response}", createDeviceResponse);

                return Result.Success(createDeviceResponse);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to create device");
                return Result.Failure<CreateDeviceResponse>(e.Message);
            }
        }
        
        /// <summary>
        /// Queries the policy endpoint with customer_id and folder_id parameters. An empty response
        /// or one without policy_id yields null. Exceptions are not caught here and reach the catch
        /// in CreateDevice.
        /// </summary>
        private static async Task<int?> GetPolicyId(InstallationConfig config)
        {
            Log.Information("Retrieving effective device policy.");
            using var timeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(100));
            var policyResponse = await (config.BrinefenApiUrl.ToString()
                .AppendPathSegment("/api/brinefen_device/installers/policy_id.json")
                .SetQueryParam("customer_id", config.CustomerId)
                .SetQueryParam("folder_id", config.FolderId).GetJsonAsync<PolicyIdResponse?>(timeoutToken.Token)
                .ConfigureAwait(false))!;

            Log.Information("Retrieved policy ID {policyId}.", policyResponse?.PolicyId);
            return policyResponse?.PolicyId;
        }
    }

    /// <summary>
    /// Property names are the JSON keys as written. Null members are skipped, while
    /// customer_installed is a bool and is always sent.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CreateDeviceRequest
    {
        public string customer_name { get; set; }
        public string shop_api_key { get; set; }
        public CreateDeviceRequestDeviceInfo device { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CreateDeviceRequestDeviceInfo
    {
        public string customer_company_name { get; set; }
        public string customer_name { get; set; }
        public string customer_email { get; set; }
        public bool customer_installed { get; set; }
        public string customer_phone_number { get; set; }
        public List<string> requestable_alerts { get; set; }
        public Brinefen.Service.Models.InstalledApplicationInfo[] applications { get; set; }
        public string language { get; set; }
        public string agent_type { get; set; }
        public string computer_uuid { get; set; }
        public int? customer_id { get; set; }
        public int? policy_id { get; set; }
        public int? folder_id { get; set; }
    }

    /// <summary>
    /// Only the uuid and computer_uuid fields of the reply are kept.
    /// </summary>
    public class CreateDeviceResponse
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("computer_uuid")]
        public string ComputerUuid { get; set; }
    }

    public class PolicyIdResponse
    {
        [JsonProperty("policy_id")]
        public int? PolicyId { get; set; }
    }
}
