using System;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services;
using ZenveVia.Common.Tools;

namespace Jalmetec.Uninstaller
{
    /// <summary>
    /// The services of the uninstaller, each made on first use; Init sets the server URL.
    /// </summary>
    public class UninstallerDependencyResolver
    {
        private UninstallerDependencyResolver(Settings settings)
        {
            StorageService = new(() => new StorageService(settings));
        }

        public static UninstallerDependencyResolver Instance { get; private set; }

        public static void Init(Settings settings) => Instance = new UninstallerDependencyResolver(settings);

        public Lazy<StorageService> StorageService { get; }

        public Lazy<IInstallationComponent> WindowsUpdatesOSScheduleDisablerLazy { get; } = new(() => new WindowsUpdatesOSScheduleDisabler());

        public Lazy<IInstallationComponent> MavHandlerLazy { get; } = new(() => new MavHandler(new ExeRunner()));
    }
}
