namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Registry key paths under the ZenveVia root; the 64-bit variants point into the Wow6432Node
    /// view, and every path ends with a backslash so a value or subkey name can be appended
    /// directly.
    /// </summary>
    public static class RegistryConstants
    {
        public static string DefaultZenveViaKey64Bit => @"SOFTWARE\Wow6432Node\ZenveVia\";
        public static string DefaultZenveViaKey32Bit => @"SOFTWARE\ZenveVia\";

        public static string DefaultZenveViaJalmetecKey64Bit => @"SOFTWARE\Wow6432Node\ZenveVia\Jalmetec\";
        public static string DefaultZenveViaJalmetecKey32Bit => @"SOFTWARE\ZenveVia\Jalmetec\";

        public static string DefaultZenveViaBrinefenKey64Bit => @"SOFTWARE\Wow6432Node\ZenveVia\Brinefen\";
        public static string DefaultZenveViaBrinefenKey32Bit => @"SOFTWARE\ZenveVia\Brinefen\";

        /// <summary>
        /// Built from the Brinefen key, so this path becomes the Brinefen key path with
        /// RemoteProvisioning\ appended.
        /// </summary>
        public static string DefaultInstallationResultKey64Bit => $"{DefaultZenveViaBrinefenKey64Bit}RemoteProvisioning\\";

        public static string DefaultInstallationResultKey32Bit => $"{DefaultZenveViaBrinefenKey32Bit}RemoteProvisioning\\";
    }
}
