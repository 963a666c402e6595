using System;
using System.Globalization;
using CSharpFunctionalExtensions;
using Microsoft.Win32;
using ZenveVia.Common.Tools;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// Registry state under the product key; the static getters name the key of each product, so
    /// the installer can move values from one to the other.
    /// </summary>
    public class BrinefenRegistryService : BrinefenRegistryServiceBase, IBrinefenRegistryService
    {
        private const string EmsisoftLastScanDateKey = "emsisoft_last_scan_date";
        private const string EmsisoftLastReportUploadDateKey = "emsisoft_last_report_upload_date";

        public BrinefenRegistryService(string productKey = null, string zenveViaKey = null, RegistryKey registryRootKey = null)
            : base(productKey, zenveViaKey, registryRootKey)
        {
        }

        public static IBrinefenRegistryService GetJalmetecRegistryService()
        {
            return new BrinefenRegistryService(Environment.Is64BitOperatingSystem
                ? RegistryConstants.DefaultZenveViaJalmetecKey64Bit
                : RegistryConstants.DefaultZenveViaJalmetecKey32Bit);
        }

        public static IBrinefenRegistryService GetBrinefenRegistryService()
        {
            return new BrinefenRegistryService(Environment.Is64BitOperatingSystem
                ? RegistryConstants.DefaultZenveViaBrinefenKey64Bit
                : RegistryConstants.DefaultZenveViaBrinefenKey32Bit);
        }

        public Result<DateTime> GetEmsisoftLastScanDate()
        {
            return GetDate(EmsisoftLastScanDateKey);
        }

        public Result SetEmsisoftLastScanDate(DateTime date)
        {
            return SetString(RootKey, ProductKey, EmsisoftLastScanDateKey, date.ToString("O"));
        }

        public Result<DateTime> GetEmsisoftLastReportUploadDate()
        {
            return GetDate(EmsisoftLastReportUploadDateKey);
        }

        public Result SetEmsisoftLastReportUploadDate(DateTime date)
        {
            return SetString(RootKey, ProductKey, EmsisoftLastReportUploadDateKey, date.ToString("O"));
        }

        private Result<DateTime> GetDate(string name)
        {
            // Dates are kept in the round-trip format, so the kind and the time of day come back.
            return GetString(RootKey, ProductKey, name)
                .MapTry(text => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
        }
    }
}
