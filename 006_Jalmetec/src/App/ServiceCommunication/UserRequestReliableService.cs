/*
 * Client-side proxy that implements IUserRequestService by forwarding calls to a WCF channel built
 * from the endpoint configuration named UserRequestEndpoint. Each member except InternalCommand
 * wraps its single service call in a lambda handed to the inherited TryCall, which gives the
 * lambda a service instance and returns what it returns. Void operations go through the same path.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using ZenveVia.Common.Tools.WCF;

namespace Jalmetec.App.ServiceCommunication
{
	public class UserRequestReliableService : ReliableService<IUserRequestService>, IUserRequestService
	{
		/// <summary>
		/// The string names a client endpoint in the application's WCF configuration, from which
		/// ChannelFactory reads the address and binding.
		/// </summary>
		public UserRequestReliableService() : base(new ChannelFactory<IUserRequestService>("UserRequestEndpoint"))
		{
		}

		public bool SendMessage(string text, int triggerId, out int requestId)
		{
			(bool result, int resultRequestId) = TryCall(service =>
			{
				bool res = service.SendMessage(text, triggerId, out int reqId);
				return (res, reqId);
			});
			requestId = resultRequestId;

			return result;
		}

		public void AllowRemoteAccess(bool accessGranted)
		{
			TryCall(service => service.AllowRemoteAccess(accessGranted));
		}

		public DateTime? GetLastAppCrashAnalysis()
		{
			return TryCall(service => service.GetLastAppCrashAnalysis());
		}

		public void SetLastAppCrashAnalysis(DateTime value)
		{
			TryCall(service => service.SetLastAppCrashAnalysis(value));
		}

		public string InternalCommand(string command, string[] args)
		{
			// Not forwarded to the service; any caller gets NotSupportedException.
			throw new NotSupportedException();
		}

		public void SendScreenshot(string screenshotPath, int requestId)
		{
			TryCall(service => service.SendScreenshot(screenshotPath, requestId));

		}

		public Task<bool> SendBrinefenRequestService(string subject,
												   string description,
												   string issueType,
												   int? ticketAssigneeId,
												   int? ticketTypeId,
												   string contactInfo,
												   string screenshotPath,
												   Dictionary<string, string> customFields)
		{
			return TryCall(service => service.SendBrinefenRequestService(subject,
																	  description,
																	  issueType,
																	  ticketAssigneeId,
																	  ticketTypeId,
																	  contactInfo,
																	  screenshotPath,
																	  customFields));
		}

		public void UpdateCustomerContacts(string name, string email, string phoneNumber)
		{
			TryCall(service => service.UpdateCustomerContacts(name, email, phoneNumber));
		}

		public void RunRemoteApplication(string text)
		{
			TryCall(proxy => proxy.RunRemoteApplication(text));
		}

		/// <summary>
		/// Each read of these properties makes a fresh service call through TryCall; nothing is
		/// cached here.
		/// </summary>
		public Shop Shop => TryCall(proxy => proxy.Shop);

		public Device Device => TryCall(proxy => proxy.Device);

		public Settings Settings => TryCall(proxy => proxy.Settings);

		public ManagedAntiVirusSettings ManagedAntiVirusSettings => TryCall(proxy => proxy.ManagedAntiVirusSettings);

		public WindowsPatchManagementSettings WindowsPatchManagementSettings => TryCall(proxy => proxy.WindowsPatchManagementSettings);

		public PatchManagementSettings PatchManagementSettings => TryCall(proxy => proxy.PatchManagementSettings);

		public RemoteApplication[] RemoteApplications => TryCall(proxy => proxy.RemoteApplications);
	}
}
