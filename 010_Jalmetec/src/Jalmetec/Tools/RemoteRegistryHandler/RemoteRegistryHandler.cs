/*
 * Queries the WMI StdRegProv class in the given scope to test and read registry keys. Each call
 * creates the class, fills a method's input parameters, invokes it and checks ReturnValue, where 0
 * means success.
 */
using System;
using System.Management;
using ZenveVia.Common.Tools.Logging;
using Serilog;

namespace Jalmetec.Tools.RemoteRegistryHandler
{
    public class RemoteRegistryHandler : IRemoteRegistryHandler
    {
        /// <summary>
        /// Returns true only when EnumKey reports ReturnValue 0. A null result object or a non-uint
        /// ReturnValue gives false instead of an exception.
        /// </summary>
        public bool CheckRegistryPathExists(ManagementScope scope, HkeyEnum key, string subKey)
        {
            using (ManagementClass managementClass = new ManagementClass(scope, new ManagementPath("StdRegProv"), null))
            using (ManagementBaseObject inParams = managementClass.GetMethodParameters("EnumKey"))
            {
                inParams["hDefKey"] = key;
                inParams["sSubKeyName"] = subKey;

                using (ManagementBaseObject outParams = managementClass.InvokeMethod("EnumKey", inParams, null))
                {
                    return outParams?["ReturnValue"] is uint returnValue && returnValue == 0;
                }
            }
        }

        /// <summary>
        /// Any nonzero or missing status is turned into a thrown exception that carries the status,
        /// so callers must catch it rather than test a return value.
        /// </summary>
        public T ReadRegistryValue<T>(ManagementScope scope, HkeyEnum key, string registryPath, string valueName)
        {
            using (LogScope.Push(true, nameof(ReadRegistryValue)))
            {
                Log.Information("Read registry value from " + registryPath);

                using (ManagementClass managementClass = new ManagementClass(scope, new ManagementPath("StdRegProv"), null))
                {
                    // T must be uint or string. Only uint selects GetDWORDValue and uValue; every
                    // other T is read through GetStringValue, and the final cast of sValue
                    // succeeds only for string-compatible types.
                    var methodName = typeof(T) == typeof(uint) ? "GetDWORDValue" : "GetStringValue";
                    var fieldName = typeof(T) == typeof(uint) ? "uValue" : "sValue";

                    using (ManagementBaseObject inParams = managementClass.GetMethodParameters(methodName))
                    {
                        inParams["hDefKey"] = key;
                        inParams["sSubKeyName"] = registryPath;
                        inParams["sValueName"] = valueName;

                        using (ManagementBaseObject outParams = managementClass.InvokeMethod(methodName, inParams, null))
                        {
                            var status = (uint?)outParams?["ReturnValue"];
                            // Matches a non-null status equal to 0. A null result object or null
                            // ReturnValue falls through to the throw.
                            if (status is { } s and 0)
                            {
                                return (T)outParams[fieldName];
                            }
                            else
                            {
                                throw new Exception($"Error reading remote registry: {status}");
                            }
                        }
                    }
                }
            }
        }
    }
}
