using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using Jalmetec.Contracts;

namespace Jalmetec.Service.ClientCommunication
{
    /// <summary>
    /// The service's half of what it pushes to the tray app: events wait here until the tray's
    /// MonitoringReliableSession takes them.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MonitoringService : IMonitoringService
    {
        private readonly ConcurrentQueue<MonitoringEvent> _events = new ConcurrentQueue<MonitoringEvent>();

        /// <summary>
        /// Queues an event (a tray update, a trigger alert, a script) for the tray app.
        /// </summary>
        public void Push(MonitoringEvent monitoringEvent)
        {
            _events.Enqueue(monitoringEvent);
        }

        public MonitoringEvent[] TakeEvents()
        {
            var events = new List<MonitoringEvent>();
            while (_events.TryDequeue(out var monitoringEvent))
            {
                events.Add(monitoringEvent);
            }

            return events.ToArray();
        }
    }
}
