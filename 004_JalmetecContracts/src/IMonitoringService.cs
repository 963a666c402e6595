using System.Runtime.Serialization;
using System.ServiceModel;
using Jalmetec.Contracts.Models;

namespace Jalmetec.Contracts
{
    /// <summary>
    /// What the service keeps for the tray app. The tray's MonitoringReliableSession asks for it
    /// over the "MonitoringEndpoint" client endpoint and acts on each event in order.
    /// </summary>
    [ServiceContract]
    public interface IMonitoringService
    {
        /// <summary>
        /// Returns the events queued since the last call, oldest first, and empties the queue.
        /// </summary>
        [OperationContract]
        MonitoringEvent[] TakeEvents();
    }

    [DataContract]
    public enum MonitoringEventType
    {
        [EnumMember] None = 0,
        /// <summary>Shop, TrayText and TrayHidden go to SystemTray.update_tray.</summary>
        [EnumMember] TrayUpdate = 1,
        /// <summary>frmTrigger shows MessageId; a service request then opens frmRequestService with Message and TriggerId.</summary>
        [EnumMember] Trigger = 2,
        /// <summary>Script runs through PowerShellScriptRunner in the user's session.</summary>
        [EnumMember] Script = 3,
        /// <summary>The chat has news: the tray connects to it and alerts for unread messages (ChatNotificationService.ShowAlert).</summary>
        [EnumMember] ChatAlert = 4
    }

    [DataContract]
    public class MonitoringEvent
    {
        [DataMember] public MonitoringEventType Type { get; set; }

        [DataMember] public Shop Shop { get; set; }
        [DataMember] public string TrayText { get; set; }
        [DataMember] public bool TrayHidden { get; set; }

        [DataMember] public string MessageId { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public int TriggerId { get; set; }

        [DataMember] public PowerShellScript Script { get; set; }
    }
}
