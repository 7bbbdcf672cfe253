// Reads and writes string values under a registry key (HistoryComboBox keeps its history there).
using Microsoft.Win32;

namespace App.Controls
{
    internal static class RegistryStore
    {
        /// <summary>Reads value name under hive\category; the default when it is missing.</summary>
        public static string dgo(RegistryKey hive, string category, string name, string defaultValue)
        {
            using (RegistryKey key = hive.OpenSubKey(category))
            {
                object value = key != null ? key.GetValue(name) : null;
                return value != null ? value.ToString() : defaultValue;
            }
        }

        /// <summary>Writes value name under hive\category, creating the key.</summary>
        public static void A(RegistryKey hive, string category, string name, string value)
        {
            using (RegistryKey key = hive.CreateSubKey(category))
                key.SetValue(name, value ?? string.Empty);
        }
    }
}
