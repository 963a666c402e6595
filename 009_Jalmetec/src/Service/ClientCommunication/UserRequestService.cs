using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Flurl;
using Flurl.Http;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Jalmetec.Service.ClientCommunication
{
    /// <summary>
    /// The service's side of the tray app's requests: stored state comes from StorageService, and
    /// the user's requests go on to the server under the device's uuid. A server call that fails
    /// is logged and reported as false or nothing, never as a fault to the tray.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UserRequestService : IUserRequestService
    {
        private const string AllowRemoteAccessKey = "allow_remote_access";

        private readonly StorageService _storage;
        private readonly IBrinefenRegistryServiceNew _registry;

        public UserRequestService(StorageService storage, IBrinefenRegistryServiceNew registry)
        {
            _storage = storage;
            _registry = registry;
        }

        public Shop Shop => _storage.Shop;

        public Device Device => _storage.Device;

        public Settings Settings => _storage.Settings;

        public ManagedAntiVirusSettings ManagedAntiVirusSettings => _storage.ManagedAntiVirusSettings;

        public WindowsPatchManagementSettings WindowsPatchManagementSettings => _storage.WindowsPatchManagementSettings;

        public PatchManagementSettings PatchManagementSettings => _storage.PatchManagementSettings;

        public RemoteApplication[] RemoteApplications => _storage.RemoteApplications;

        public bool SendMessage(string text, int triggerId, out int requestId)
        {
            requestId = 0;
            try
            {
                var response = Post("/device_api/message", new JObject
                {
                    ["device_uuid"] = _storage.Device.Uuid,
                    ["text"] = text,
                    ["trigger_id"] = triggerId,
                }).GetAwaiter().GetResult();
                requestId = (int)response["request_id"];
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Error sending the message to the server");
                return false;
            }
        }

        public void SendScreenshot(string screenshotPath, int requestId)
        {
            try
            {
                Post("/device_api/screenshot", new JObject
                {
                    ["device_uuid"] = _storage.Device.Uuid,
                    ["request_id"] = requestId,
                    ["screenshot"] = Convert.ToBase64String(File.ReadAllBytes(screenshotPath)),
                }).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error sending the screenshot {screenshotPath} to the server", screenshotPath);
            }
        }

        public void UpdateCustomerContacts(string name, string email, string phoneNumber)
        {
            try
            {
                _storage.Settings.Url.AppendPathSegment("/device_api/device/contact")
                    .PutJsonAsync(new JObject
                    {
                        ["device_uuid"] = _storage.Device.Uuid,
                        ["name"] = name,
                        ["email"] = email,
                        ["phone"] = phoneNumber,
                    }).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error sending the customer contacts to the server");
            }
        }

        public async Task<bool> SendBrinefenRequestService(string subject,
                                                         string description,
                                                         string issueType,
                                                         int? ticketAssigneeId,
                                                         int? ticketTypeId,
                                                         string contactInfo,
                                                         string screenshotPath,
                                                         Dictionary<string, string> customFields)
        {
            try
            {
                await Post("/device_api/ticket", new JObject
                {
                    ["device_uuid"] = _storage.Device.Uuid,
                    ["subject"] = subject,
                    ["description"] = description,
                    ["issue_type"] = issueType,
                    ["ticket_assignee_id"] = ticketAssigneeId,
                    ["ticket_type_id"] = ticketTypeId,
                    ["contact_info"] = contactInfo,
                    ["screenshot"] = string.IsNullOrEmpty(screenshotPath) ? null : Convert.ToBase64String(File.ReadAllBytes(screenshotPath)),
                    ["custom_fields"] = customFields == null ? null : JObject.FromObject(customFields),
                }).ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Error sending the service request to the server");
                return false;
            }
        }

        public void AllowRemoteAccess(bool accessGranted)
        {
            _registry.SetProductValue(AllowRemoteAccessKey, accessGranted.ToString());
        }

        public DateTime? GetLastAppCrashAnalysis()
        {
            var lastCheck = _registry.GetPreviousAppCrashCheckTime();
            return lastCheck.IsSuccess ? lastCheck.Value : (DateTime?)null;
        }

        public void SetLastAppCrashAnalysis(DateTime value)
        {
            _registry.SetPreviousAppCrashCheckTime(value);
        }

        public void RunRemoteApplication(string text)
        {
            RemoteAppHandler.run_app(text, _storage.RemoteApplications);
        }

        private Task<JObject> Post(string path, JObject body)
        {
            return _storage.Settings.Url.AppendPathSegment(path).PostJsonAsync(body).ReceiveJson<JObject>();
        }
    }
}
