/*
 * Reads product values such as the device UUID, owner details and uninstall data from HKLM. Each
 * getter reads the first product key and, through Compensate, tries the second only when the first
 * read fails, so a value present in both always comes from the first. If both fail, the second
 * failure's message is returned. Both key paths are chosen once, when the type initializes, from
 * whether the OS is 64-bit.
 */
using System;
using System.Linq;
using CSharpFunctionalExtensions;
using LanlaLia.Utils;
using Jalmetec.Service.Services;
using ZenveVia.Common.Tools;

namespace LanlaLia.Utils
{
    public static class InstallerDependencyResolver
    {
        /// <summary>
        /// Created on first access to Value and shared after that; the registry service gets three
        /// null arguments.
        /// </summary>
        public static Lazy<IBrinefenRegistryServiceBase> BrinefenRegistryServiceLazy = new(() => new BrinefenRegistryServiceBase(null, null, null));
    }

    /*
        Try and read data from brinefen reg keys first.
        If that fails, lookup the same key on jalmetec's reg area.
     */
    public class InstallerRegistryWrapper
    {
        /// <summary>
        /// Environment.Is64BitOperatingSystem reflects the OS, not whether this process is 64-bit.
        /// </summary>
        private static readonly string BrinefenProductKey = Environment.Is64BitOperatingSystem
            ? RegistryConstants.DefaultZenveViaBrinefenKey64Bit
            : RegistryConstants.DefaultZenveViaBrinefenKey32Bit;

        private static readonly string JalmetecProductKey = Environment.Is64BitOperatingSystem
            ? RegistryConstants.DefaultZenveViaJalmetecKey64Bit
            : RegistryConstants.DefaultZenveViaJalmetecKey32Bit;

        public static Result<string> GetDeviceUuid()
        {
            return GetKeyValue(BrinefenProductKey, "UUID")
                .Compensate(_ => GetKeyValue(JalmetecProductKey, "UUID"));
        }

        public static Result<string> GetCustomerName()
        {
            return GetKeyValue(BrinefenProductKey, "OwnerName")
                .Compensate(_ => GetKeyValue(JalmetecProductKey, "OwnerName"));
        }

        public static Result<string> GetCustomerEmail()
        {
            return GetKeyValue(BrinefenProductKey, "OwnerContact")
                .Compensate(_ => GetKeyValue(JalmetecProductKey, "OwnerContact"));
        }

        public static Result<string> GetUninstallPath()
        {
            return GetKeyValue(BrinefenProductKey, "UninstallString2")
                .Compensate(_ => GetKeyValue(JalmetecProductKey, "UninstallString2"));
        }

        public static Result<string> GetUninstallCode()
        {
            return GetKeyValue(BrinefenProductKey, "uninstall_code")
                .Compensate(_ => GetKeyValue(JalmetecProductKey, "uninstall_code"));
        }

        /// <summary>
        /// Returns a failed Result instead of throwing in three cases: a missing key, logged as a
        /// warning; a missing value, logged as an error; and any exception, such as denied access.
        /// Values pass through ToString, so a numeric value comes back as its decimal text.
        /// </summary>
        private static Result<string> GetKeyValue(string keyPath, string name)
        {
            try
            {
                using var hklm = Microsoft.Win32.Registry.LocalMachine;
                using var registryBrinefenProductKey = hklm.OpenSubKey(keyPath);
                if (registryBrinefenProductKey == null)
                {
                    var message = $"{keyPath} is null on {hklm.Name}";
                    Serilog.Log.Warning(message);
                    return Result.Failure<string>(message);
                }

                var keyValueObject = registryBrinefenProductKey.GetValue(name);
                if (keyValueObject == null)
                {
                    var message = $"{name} is null on {hklm.Name}";
                    Serilog.Log.Error(message);
                    return Result.Failure<string>(message);
                }

                return Result.Success(keyValueObject.ToString());
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, $"Error while reading {name} from registry");
                return Result.Failure<string>(e.Message);
            }
        }
    }
}
