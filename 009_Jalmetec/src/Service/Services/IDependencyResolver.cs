using Jalmetec.Service.ClientCommunication;
using Jalmetec.Service.Misc;
using Jalmetec.Service.Services.ApplicationManagement;
using Jalmetec.Service.Services.Api;
using Jalmetec.Service.Services.EventLog;
using Jalmetec.Service.Services.PingChecker;
using Jalmetec.Service.Services.ResourceMonitoring;
using Jalmetec.Service.Services.Triggers;
using Jalmetec.Service.Services.WindowsUpdates;
using Jalmetec.Tools;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Services;
using Jalmetec.Service.Services.Snmp;
using Jalmetec.Service.Services.Backup;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// Resolver for getting singleton services
    /// </summary>
    public interface IDependencyResolver
    {
        /// <summary>
        /// Get main storage service
        /// </summary>
        /// <returns></returns>
        IStorageService GetStorage();

        /// <summary>
        /// Get registry service
        /// </summary>
        /// <returns></returns>
        IRegistryService GetRegistryService();

        /// <summary>
        /// Get application management service
        /// </summary>
        /// <returns></returns>
        IApplicationManagementService GetApplicationManagementService();

        /// <summary>
        /// Get windows reboot service
        /// </summary>
        /// <returns></returns>
        IRebootService GetRebootService();

        /// <summary>
        /// Get script service
        /// </summary>
        /// <returns></returns>
        IScriptService GetScriptService();

        /// <summary>
        /// Get remote watcher service
        /// </summary>
        /// <returns></returns>
        ITriggerService GetTriggerService();

        /// <summary>
        /// Get ActivityEngine service
        /// </summary>
        /// <returns></returns>
        IEngineService GetEngineService();

        /// <summary>
        /// Get REST API service
        /// </summary>
        /// <returns></returns>
        IServerApi GetServerApi();

        /// <summary>
        /// Get realtime comm service
        /// </summary>
        /// <returns></returns>
        IRealtimeCommService GetRealtimeCommService();

        /// <summary>
        /// Get resource monitoring service
        /// </summary>
        /// <returns></returns>
        IResourceMonitoringService GetResourceMonitoringService();

        /// <summary>
        /// Get resource monitoring lifetime manager service
        /// </summary>
        /// <returns></returns>
        IResourceLifetimeManager GetResourceLifetimeManager();

        /// <summary>
        /// Get antivirus service
        /// </summary>
        /// <returns></returns>
        IAntivirusService GetAntivirusService();

        /// <summary>
        /// Get syncronize service
        /// </summary>
        /// <returns></returns>
        ISyncronizeService GetSyncronizeService();

        /// <summary>
        /// Get windows update service
        /// </summary>
        /// <returns></returns>
        IWindowsUpdaterService GetWindowsUpdaterService();

        /// <summary>
        /// Get application manager service
        /// </summary>
        /// <returns></returns>
        IApplicationManagerService GetApplicationManagerService();

        /// <summary>
        /// Get client notifier service
        /// </summary>
        /// <returns></returns>
        IClientNotifier GetClientNotifier();

        /// <summary>
        /// Get log dumper service
        /// </summary>
        /// <returns></returns>
        ILogDumperService GetLogDumperService();

        /// <summary>
        /// Get log dumper service
        /// </summary>
        /// <returns></returns>
        ILogDumperNewService GetLogDumperNewService();

        /// <summary>
        /// Get live agent access service
        /// </summary>
        /// <returns></returns>
        ILiveAgentAccessService GetLiveAgentAccessService();

        /// <summary>
        /// Get PingChecker service
        /// </summary>
        /// <returns></returns>
        IPingCheckerService GetPingChecker();

        /// <summary>
        /// Get migration service
        /// </summary>
        /// <returns></returns>
        IMigrationService GetMigrationService();

        /// <summary>
        /// Get bitdefender removal service
        /// </summary>
        /// <returns></returns>
        IBitdefenderService GetBitdefenderService();

        /// <summary>
        /// Get comet backup service.
        /// </summary>
        /// <returns></returns>
        ICometBackupService GetCometBackupService();

        /// <summary>
        /// Get sync progress service.
        /// </summary>
        /// <returns></returns>
        ISyncProgressService GetSyncProgressService();

        /// <summary>
        /// Get performance monitoring service.
        /// </summary>
        /// <returns></returns>
        IPerformanceMonitoringService GetPerformanceMonitoringService();

        /// <summary>
        /// Get event log service.
        /// </summary>
        /// <returns></returns>
        IEventLogService GetEventLogService();

        /// <summary>
        /// Get BYO software service.
        /// </summary>
        /// <returns></returns>
        IByoSoftwareService GetByoSoftwareService();

        /// <summary>
        /// Get system information service.
        /// </summary>
        /// <returns></returns>
        ISystemInformationService GetSystemInformationService();

        /// <summary>
        /// Get WebRoot service.
        /// </summary>
        /// <returns></returns>
        IWebRootService GetWebRootService();

        /// <summary>
        /// Get powershell detector service.
        /// </summary>
        /// <returns></returns>
        IPowershellDetectorService GetPowershellDetectorService();

        /// <summary>
        /// Get powershell script runner.
        /// </summary>
        /// <returns></returns>
        IPowerShellScriptRunner GetPowerShellScriptRunner();

        /// <summary>
        /// Get brinefen direct API service.
        /// </summary>
        /// <returns></returns>
        IBrinefenDirectApi GetBrinefenDirectApi();

        /// <summary>
        /// Get fast IP network-gatherer.
        /// </summary>
        /// <returns></returns>
        IFingService GetFingService();

        /// <summary>
        /// Get Overmind service installer/uninstaller.
        /// </summary>
        /// <returns></returns>
        IOvermindServiceInstaller GetOvermindServiceInstaller();

        /// <summary>
        /// Get Windows service management service. Like the members above, each getter hands out a
        /// shared instance, so callers should not dispose what they receive or keep state in it
        /// that other callers could trip over.
        /// </summary>
        IWinServiceService GetWinServiceService();

        /// <summary>
        /// Get activation state service. Members added to this interface must also be added to
        /// every class that implements it, or those classes stop compiling.
        /// </summary>
        IActivationStateService GetActivationStateService();

        /// <summary>
        /// Get SNMP service. The getters have no order dependency in this contract, so callers must
        /// not assume one service was created before another because it was requested earlier.
        /// </summary>
        ISnmpService GetSnmpService();

        /// <summary>
        /// Get backup uninstaller service. This contract says nothing about whether a getter may
        /// return null when a feature is not present on a machine, so callers should not rely on
        /// either behaviour without checking the implementation they use.
        /// </summary>
        IBackupUninstallerService GetBackupUninstallerService();
    }
}
