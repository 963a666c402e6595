using System;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using Newtonsoft.Json;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// The agent's state as the installer left it in the registry under the product key; every
    /// read goes to the registry, so a value written since is seen at once.
    /// </summary>
    public class StorageService
    {
        private const string ShopKey = "shop";
        private const string ShopNameKey = "shop_name";
        private const string UninstallCodeKey = "uninstall_code";
        private const string PatchManagementSettingsKey = "patch_management_settings";
        private const string ManagedAntiVirusSettingsKey = "managed_av_settings";
        private const string WindowsPatchManagementSettingsKey = "windows_patch_management_settings";

        private static readonly Lazy<StorageService> _current = new Lazy<StorageService>(() =>
            new StorageService(new Settings { Url = FileConfiguration.JalmetecUrl }));

        private readonly BrinefenRegistryServiceNew _registry = new BrinefenRegistryServiceNew();

        public StorageService(Settings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// The service's own storage, with the server URL from config.json.
        /// </summary>
        public static StorageService Current => _current.Value;

        public Settings Settings { get; }

        /// <summary>
        /// Built from the values the installer writes; options the server has not sent yet read
        /// as empty options.
        /// </summary>
        public Device Device => new Device
        {
            Uuid = _registry.GetUuid().GetValueOrDefault(),
            ComputerUuid = _registry.GetComputerUuid().GetValueOrDefault(),
            CustomerName = _registry.TryGetProductValue("OwnerName").GetValueOrDefault(),
            CustomerEmail = _registry.TryGetProductValue("OwnerContact").GetValueOrDefault(),
            CustomerPhoneNumber = _registry.TryGetProductValue("OwnerPhone").GetValueOrDefault(),
            Language = _registry.TryGetProductValue("language").GetValueOrDefault(),
            InstallDate = _registry.TryGetProductValue("install_date").GetValueOrDefault(),
            BrinefenOptionStorage = _registry.GetBrinefenOptions().GetValueOrDefault() ?? new BrinefenOptions(),
        };

        /// <summary>
        /// An empty shop until the installer has saved one.
        /// </summary>
        public Shop Shop => Read<Shop>(ShopKey) ?? new Shop();

        public PatchManagementSettings PatchManagementSettings => Read<PatchManagementSettings>(PatchManagementSettingsKey);

        public ManagedAntiVirusSettings ManagedAntiVirusSettings => Read<ManagedAntiVirusSettings>(ManagedAntiVirusSettingsKey);

        public WindowsPatchManagementSettings WindowsPatchManagementSettings => Read<WindowsPatchManagementSettings>(WindowsPatchManagementSettingsKey);

        /// <summary>
        /// Empty, not null, when none are stored.
        /// </summary>
        public RemoteApplication[] RemoteApplications => _registry.GetRemoteApps().GetValueOrDefault() ?? new RemoteApplication[0];

        /// <summary>
        /// The policy's code when the policy turns the code on, the shop's code otherwise.
        /// </summary>
        public string UninstallCode => _registry.GetUninstallCode()
            .Map(policy => policy.uninstallCodeEnabled == true ? policy.uninstallCode : Shop.UninstallCode)
            .GetValueOrDefault(Shop.UninstallCode);

        /// <summary>
        /// Keeps the shop as JSON, and its name apart for readers of the plain value.
        /// </summary>
        public static void SaveShop(Shop shop)
        {
            Current._registry.SetProductValue(ShopKey, JsonConvert.SerializeObject(shop));
            Current._registry.SetProductValue(ShopNameKey, shop?.Name);
            Current._registry.SetProductValue(UninstallCodeKey, Current.UninstallCode);
        }

        private T Read<T>(string name) where T : class
        {
            return _registry.TryGetProductValue(name)
                .MapTry(json => JsonConvert.DeserializeObject<T>(json))
                .GetValueOrDefault();
        }
    }
}
