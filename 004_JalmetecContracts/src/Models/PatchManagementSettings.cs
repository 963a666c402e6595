namespace Jalmetec.Contracts.Models {
    public interface IPatchManagementSettings {
        /// <summary>
        /// Package display names for installation
        /// </summary>
        string[] Install { get; }

        /// <summary>
        /// Package display names for removal
        /// </summary>
        string[] Uninstall { get; }

        string[] Upgrade { get; }
    }

    public class PatchManagementSettings : IPatchManagementSettings {
        public string[] Upgrade { get; set; }
        public string[] Uninstall { get; set; }
        public string[] Install { get; set; }
    }
}
