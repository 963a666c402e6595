using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using Serilog;
using ZenveVia.Common.Tools.WCF;

namespace Jalmetec.App.ServiceCommunication
{
    /// <summary>
    /// The tray's half of what the service pushes. Every two seconds it asks the service over the
    /// "MonitoringEndpoint" endpoint for the events it queued, and handles each on the UI thread:
    /// tray updates go to the tray, a trigger shows frmTrigger and then, when service is requested,
    /// frmRequestService, and a script runs through the script runner.
    /// </summary>
    internal class MonitoringReliableSession : ReliableService<IMonitoringService>
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);
        private readonly SystemTray _tray;
        private readonly Shop _shop;
        private readonly IPowerShellScriptRunner _scriptRunner;
        private readonly SynchronizationContext _uiContext;
        private readonly System.Threading.Timer _timer;

        /// <summary>
        /// Must be created on the UI thread, whose context the events are handled on.
        /// </summary>
        public MonitoringReliableSession(SystemTray tray, Shop shop, IPowerShellScriptRunner scriptRunner)
            : base(new ChannelFactory<IMonitoringService>("MonitoringEndpoint"))
        {
            _tray = tray;
            _shop = shop;
            _scriptRunner = scriptRunner;
            _uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            _timer = new System.Threading.Timer(_ => Poll(), null, PollInterval, Timeout.InfiniteTimeSpan);
        }

        private void Poll()
        {
            try
            {
                foreach (var monitoringEvent in TryCall(service => service.TakeEvents()) ?? new MonitoringEvent[0])
                {
                    _uiContext.Post(_ => Handle(monitoringEvent), null);
                }
            }
            catch (Exception e)
            {
                Log.Debug("Can't take monitoring events from the service: {error}", e.Message);
            }

            try
            {
                _timer.Change(PollInterval, Timeout.InfiniteTimeSpan);
            }
            catch (ObjectDisposedException)
            {
                // the session is disposed
            }
        }

        internal void Handle(MonitoringEvent monitoringEvent)
        {
            try
            {
                switch (monitoringEvent.Type)
                {
                    case MonitoringEventType.TrayUpdate:
                        _tray.update_tray(monitoringEvent.Shop, monitoringEvent.TrayText, monitoringEvent.TrayHidden);
                        break;
                    case MonitoringEventType.Trigger:
                        var trigger = new frmTrigger(monitoringEvent.MessageId);
                        trigger.ShowDialog();
                        if (trigger.service_requested)
                        {
                            new frmRequestService(_shop, StaticResolver.UserRequestService.Device, monitoringEvent.Message,
                                monitoringEvent.TriggerId.ToString()).ShowDialog();
                        }
                        break;
                    case MonitoringEventType.Script:
                        Task.Run(() => Log.Information("Script run by the tray: {result}", _scriptRunner.RunScript(monitoringEvent.Script)));
                        break;
                    case MonitoringEventType.ChatAlert:
                        ShowChatAlert();
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error handling the {type} event from the service", monitoringEvent.Type);
            }
        }

        // In its own method: the chat manager is WPF, which is absent under Mono.
        private static void ShowChatAlert() => StaticResolver.ChatManager.ShowAlert();

        public new void Dispose()
        {
            _timer.Dispose();
            base.Dispose();
        }
    }
}
