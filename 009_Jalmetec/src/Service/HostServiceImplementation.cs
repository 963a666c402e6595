using System.ServiceModel;
using System.ServiceProcess;
using Jalmetec.Service.ClientCommunication;
using Jalmetec.Service.Services;
using Serilog;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;

namespace Jalmetec.Service
{
    /// <summary>
    /// What the service runner calls by name: OnStart opens the tray app's endpoints (addresses
    /// and bindings from Jalmetec.Service.exe.config) and returns, OnStop closes them.
    /// </summary>
    public class HostServiceImplementation
    {
        private ServiceHost _userRequestHost;
        private ServiceHost _monitoringHost;

        public void OnStart(string[] args, bool userInteractive)
        {
            Logger.ConfigureLocal(userInteractive, typeof(HostServiceImplementation).GetAssemblyVersion());
            Log.Information("Starting the service, args: '{args}'", string.Join(" ", args ?? new string[0]));

            _userRequestHost = new ServiceHost(new UserRequestService(StorageService.Current, new BrinefenRegistryServiceNew()));
            _userRequestHost.Open();
            _monitoringHost = new ServiceHost(new MonitoringService());
            _monitoringHost.Open();

            Log.Information("The service is started.");
        }

        public void OnStop()
        {
            _monitoringHost?.Close();
            _userRequestHost?.Close();
            Log.Information("The service is stopped.");
        }

        public void OnSessionChange(SessionChangeDescription changeDescription)
        {
            Log.Information("Session {sessionId} changed: {reason}", changeDescription.SessionId, changeDescription.Reason);
        }
    }
}
