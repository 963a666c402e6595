using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Jalmetec.Contracts.Models;

namespace Jalmetec.Contracts
{
    /// <summary>
    /// What the service offers the tray app over WCF (endpoint "UserRequestEndpoint"): the stored
    /// device, shop and settings, and the user's requests, which the service passes on to the server.
    /// </summary>
    [ServiceContract]
    public interface IUserRequestService
    {
        Shop Shop { [OperationContract] get; }

        Device Device { [OperationContract] get; }

        Settings Settings { [OperationContract] get; }

        ManagedAntiVirusSettings ManagedAntiVirusSettings { [OperationContract] get; }

        WindowsPatchManagementSettings WindowsPatchManagementSettings { [OperationContract] get; }

        PatchManagementSettings PatchManagementSettings { [OperationContract] get; }

        RemoteApplication[] RemoteApplications { [OperationContract] get; }

        [OperationContract]
        bool SendMessage(string text, int triggerId, out int requestId);

        [OperationContract]
        void SendScreenshot(string screenshotPath, int requestId);

        [OperationContract]
        void UpdateCustomerContacts(string name, string email, string phoneNumber);

        [OperationContract]
        Task<bool> SendBrinefenRequestService(string subject,
                                            string description,
                                            string issueType,
                                            int? ticketAssigneeId,
                                            int? ticketTypeId,
                                            string contactInfo,
                                            string screenshotPath,
                                            Dictionary<string, string> customFields);

        [OperationContract]
        void AllowRemoteAccess(bool accessGranted);

        [OperationContract]
        DateTime? GetLastAppCrashAnalysis();

        [OperationContract]
        void SetLastAppCrashAnalysis(DateTime value);

        [OperationContract]
        void RunRemoteApplication(string text);
    }
}
