namespace PeltaVio;

using System;
using Microsoft.Win32;
using ZenveVia.Common.Tools;

using Serilog;

public static class RegistryHandler
{
    private static RegistryKey? regKeyReadOnly;

    public static RegistryKey RegKey => Registry.LocalMachine.CreateSubKey(ProductKey);

    public static RegistryKey RegKeyReadOnly => regKeyReadOnly ??= Registry.LocalMachine.OpenSubKey(ProductKey, false);

    public static string ProductKey =>
        Environment.Is64BitOperatingSystem
            ? @"SOFTWARE\Wow6432Node\ZenveVia\" + ProductNameProvider.Instanse.MainName + @"\"
            : @"SOFTWARE\ZenveVia\" + ProductNameProvider.Instanse.MainName + @"\";

    public static string read_key(string key, string @default = "")
    {
        try
        {
            return (RegKeyReadOnly.GetValue(key) ?? @default).ToString();
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"Reading Key: {e.Message}", DebugType.Warning);
            return @default;
        }
    }

    public static void write_key(string key, string value, RegistryValueKind type = RegistryValueKind.String)
    {
        try
        {
            RegKey.SetValue(key, (value ?? "").ToString(), type);
            RegKey.Flush();
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"Writing registry key: {key} - {value} - {e.Message}", DebugType.ERROR);
        }
    }

    public static void delete_key(string key)
    {
        try
        {
            if (RegKey.GetValue(key) != null)
            {
                RegKey.DeleteValue(key);
                RegKey.Flush();
            }
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"Deleting registry key: {key} - {e.Message}", DebugType.ERROR);
        }
    }
}
