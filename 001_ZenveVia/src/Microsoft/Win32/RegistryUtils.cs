/*
 * Adds extension helpers for RegistryKey: clearing all values, comparing values against expected
 * ones, copying values between keys, and deleting a nested subtree through its parent key. Copying
 * logs and skips any value that fails, and deletion logs and returns when the path cannot be split
 * or the parent cannot be opened.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Serilog;

// ReSharper disable once CheckNamespace
namespace Microsoft.Win32
{
    public static class RegistryUtils
    {
        public static void DeleteAllValues(this RegistryKey key)
        {
            foreach (var valueName in key.GetValueNames()) key.DeleteValue(valueName);
        }

        /// <summary>
        /// A missing value reads as null and yields false. Equals compares boxed objects by type,
        /// so a stored DWORD read back as an int does not equal the long 1L.
        /// </summary>
        public static bool CheckValue(this RegistryKey key, string name, object value)
        {
            var currentValue = key.GetValue(name);
            return currentValue != null && currentValue.Equals(value);
        }

        public static bool ContainsOnly(this RegistryKey key, params (string, object)[] values)
        {
            // True only when the number of values matches and each listed pair matches. With an
            // empty argument list, the key must have no values.
            return key.ValueCount == values.Length && values.All(pair => key.CheckValue(pair.Item1, pair.Item2));
        }

        public static bool Contains(this RegistryKey key, params (string, object)[] values)
        {
            // Extra values on the key are ignored, and an empty list gives true.
            return values.All(pair => key.CheckValue(pair.Item1, pair.Item2));
        }

        public static void CopyValuesTo(this RegistryKey key, RegistryKey storedKey)
        {
            // Each value is copied with its original kind. A failure is logged and the loop moves
            // on, so the remaining values are still copied.
            foreach (var valueName in key.GetValueNames())
                try
                {
                    var value = key.GetValue(valueName);
                    var kind = key.GetValueKind(valueName);
                    storedKey.SetValue(valueName, value, kind);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error copying {name} from {key} to {storedKey}", valueName, key.Name,
                        storedKey.Name);
                }
        }

        public static void DeleteLastSubKeyTree(this RegistryKey root, string subKey)
        {
            // For example, Software\Vendor\App splits into parent Software\Vendor and last part
            // App.
            var (parentSubKey, lastSubKey) = SplitLastSubKey(subKey);

            // A single-segment path such as App has no parent, so nothing is deleted.
            if (string.IsNullOrEmpty(parentSubKey))
            {
                Log.Error("Not found the last subkey in {key}", subKey);
                return;
            }

            // The parent must be opened writable to delete a child, and using closes it
            // afterwards.
            using (var parentKey = root.OpenSubKey(parentSubKey, true))
            {
                if (parentKey == null)
                {
                    Log.Error("Not found the parent subkey {parentSubKey} of {key}", parentSubKey, subKey);
                    return;
                }

                parentKey.DeleteSubKeyTree(lastSubKey);
            }
        }

        private static (string, string) SplitLastSubKey(string key)
        {
            // Trailing backslashes are trimmed only for the search. The index stays valid in the
            // untrimmed key because trimming removes characters only from the end, so A\B\ gives
            // parent A and last part B\.
            var lastSlash = key.TrimEnd('\\').LastIndexOf('\\');

            // -1 means there is no separator, and 0 means a leading one as in \App. Both return
            // the whole key with no parent.
            if (lastSlash == -1 || lastSlash == 0)
                return (null, key);

            return (key.Substring(0, lastSlash), key.Substring(lastSlash + 1, key.Length - lastSlash - 1));
        }
    }
}
