// Stand-in for the Windows registry (Microsoft.Win32.Registry), which Linux lacks: keys and values
// are kept in memory for the life of the process. It holds only the members that the launcher calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Win32
{
    public enum RegistryValueKind
    {
        String,
        DWord
    }

    public static class Registry
    {
        /// <summary>
        /// Full key path to its values; key and value names ignore case, as in the registry.
        /// </summary>
        internal static readonly Dictionary<string, Dictionary<string, object>> Keys = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Null when the key does not exist; the default when the key exists but the value does not.
        /// </summary>
        public static object? GetValue(string keyName, string? valueName, object? defaultValue)
        {
            if (!Keys.TryGetValue(keyName, out Dictionary<string, object>? values))
            {
                return null;
            }
            return values.TryGetValue(valueName ?? "", out object? value) ? value : defaultValue;
        }

        /// <summary>
        /// Creates the key when it does not exist, and stores the value as its kind: DWord as int,
        /// String as text.
        /// </summary>
        public static void SetValue(string keyName, string? valueName, object value, RegistryValueKind valueKind)
        {
            if (!Keys.TryGetValue(keyName, out Dictionary<string, object>? values))
            {
                values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                Keys[keyName] = values;
            }
            values[valueName ?? ""] = valueKind == RegistryValueKind.DWord ? Convert.ToInt32(value) : value.ToString() ?? "";
        }
    }
}
