/*
 * Reads and writes string and integer values under a chosen registry hive and view, and each body
 * runs inside ResultExt.Try. The setters share WriteValue, which opens the key path or creates it.
 * The getters share ReadValue, whose allowMissing flag sets how an absent key or value is treated:
 * the Get methods report it as a failure, and the TryGet methods report success carrying the
 * default.
 */
using Microsoft.Win32;
using System.Security.Principal;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public class CommonRegistryService : ICommonRegistryService
    {
        public Result SetString(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName, string value)
        {
            return WriteValue(registryHive, registryView, keyPath, valueName, value);
        }

        public Result SetInt(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName, int value)
        {
            return WriteValue(registryHive, registryView, keyPath, valueName, value);
        }

        public Result<string> GetString(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName)
        {
            return ResultExt.Cast<string, string>(ReadValue<string>(registryHive, registryView, keyPath, valueName, false));
        }

        public Result<int> GetInt(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName)
        {
            // ReadValue is asked for int?, but allowMissing is false here, so any success already
            // holds a value before ResultExt.Cast narrows it to int.
            return ResultExt.Cast<int>(ReadValue<int?>(registryHive, registryView, keyPath, valueName, false));
        }

        public Result<string> TryGetString(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName)
        {
            // A missing key or value yields Success(null) rather than a failure.
            return ReadValue<string>(registryHive, registryView, keyPath, valueName, true);
        }

        public Result<int?> TryGetInt(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName)
        {
            return ReadValue<int?>(registryHive, registryView, keyPath, valueName, true);
        }

        private static Result WriteValue<T>(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName, T value)
        {
            return ResultExt.Try(() =>
            {
                // RegistryKey.SetValue rejects a null value, so null is turned into a failure
                // here. For int this branch never applies.
                if (value == null)
                {
                    return Result.Failure("value can't be null");
                }

                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                {
                    var permission = RegistryKeyPermissionCheck.ReadWriteSubTree;

                    // OpenSubKey yields null for an absent key, and CreateSubKey then builds the
                    // path, including any missing intermediate keys. The using declaration
                    // disposes the subkey before the base key.
                    using var subKey = baseKey.OpenSubKey(keyPath, permission) ?? baseKey.CreateSubKey(keyPath, permission);
                    if (subKey == null)
                    {
                        return Result.Failure("failed to read or create subkey");
                    }

                    // SetValue picks the registry kind from the CLR type: an int is stored as
                    // REG_DWORD and a string as REG_SZ.
                    subKey.SetValue(valueName, value);
                    return Result.Success();
                }
            }, false, "WriteValue");
        }

        private static Result<T> ReadValue<T>(RegistryHive registryHive, RegistryView registryView, string keyPath, string valueName, bool allowMissing)
        {
            return ResultExt.Try<T>(()=>
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                {
                    using (RegistryKey subKey = baseKey.OpenSubKey(keyPath))
                    {
                        // When allowMissing is set, an absent key falls through. subKey?. then
                        // gives a null raw value, which is handled as a missing value below.
                        if (subKey == null && !allowMissing)
                        {
                            return Result.Failure<T>(
                                $"{registryHive}({registryView}):{keyPath} is missing");
                        }
                        var rawValue = subKey?.GetValue(valueName);

                        // A type test is used instead of a cast, so a value of another kind is
                        // reported as the wrong type rather than throwing. For T = int?, a boxed
                        // int from a REG_DWORD matches.
                        if (rawValue is T typedValue)
                        {
                            return Result.Success(typedValue);
                        }

                        if (rawValue == null)
                        {
                            if (allowMissing)
                            {
                                // default(T) is null for both string and int?, the only types the
                                // TryGet methods request.
                                return Result.Success(default(T));
                            }

                            return Result.Failure<T>(
                                $"{registryHive}({registryView}):{keyPath}:{valueName} is missing");
                        }

                        return Result.Failure<T>(
                            $"{registryHive}({registryView}):{keyPath}:{valueName} is not a {typeof(T).Name}");
                    }
                }
            }, false, "ReadValue");
        }
    }
}
