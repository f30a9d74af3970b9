/*
 * Reads, writes and deletes named registry values under a subkey of one of five root hives picked
 * by name. Each static method maps the root string through GetRegistryRoot and opens the subkey,
 * doing nothing or returning null when the root name is unknown or the subkey is missing.
 */
using Microsoft.Win32;

namespace SELREFEN.Win7.Services.Registry
{
    public class RegistryHelper
    {
        private const string DefaultKey = "(Default)";
        public void AddToRegistry(string key, string value)
        {

        }

        public static string GetFromRegistry(string registryRoot, string subKey, string registryKey)
        {
            // "(Default)" is mapped to the empty name, which the registry API uses for a key's
            // unnamed default value.
            if(DefaultKey == registryKey)
            {
                registryKey = string.Empty;
            }

            RegistryKey rk = null;
            object output = null;

            rk = GetRegistryRoot(registryRoot);

            if (rk != null)
            {
                rk = rk.OpenSubKey(subKey);

                if (rk != null)
                {
                    using (rk)
                    {
                        output = rk.GetValue(registryKey);
                    }
                }
            }

            if (output != null)
            {
                // The stored object is rendered with ToString, so a DWORD of 1 comes back as "1";
                // an absent value gives null.
                return output.ToString();
            }
            return null;
        }
        public static void SetToRegistry(string registryRoot, string subKey, string registryKey, string setValue)
        {
            RegistryKey rk = null;

            rk = GetRegistryRoot(registryRoot);

            if (rk != null)
            {
                // The subkey is opened writable, without which SetValue throws; a missing subkey
                // is not created, so the call silently does nothing.
                rk = rk.OpenSubKey(subKey, true);

                if (rk != null)
                {
                    using (rk)
                    {
                        rk.SetValue(registryKey, setValue);
                    }
                }
            }
        }

        public static void RemoveKeyFromRegistry(string registryRoot, string subKey, string registryKey)
        {
            RegistryKey rk = null;

            rk = GetRegistryRoot(registryRoot);

            if (rk != null)
            {
                rk = rk.OpenSubKey(subKey, true);

                if (rk != null)
                {
                    using (rk)
                    {
                        // DeleteValue throws ArgumentException when the named value does not
                        // exist.
                        rk.DeleteValue(registryKey);
                    }
                }
            }
        }

        static RegistryKey GetRegistryRoot(string registryRoot)
        {
            RegistryKey rk = null;

            // ToUpper makes root names case-insensitive, but only full hive names match;
            // abbreviations such as "HKLM" give null, and a null name throws.
            switch (registryRoot.ToUpper())
            {
                case "HKEY_LOCAL_MACHINE":
                    rk = Microsoft.Win32.Registry.LocalMachine;
                    break;
                case "HKEY_CLASSES_ROOT":
                    rk = Microsoft.Win32.Registry.ClassesRoot;
                    break;
                case "HKEY_CURRENT_USER":
                    rk = Microsoft.Win32.Registry.CurrentUser;
                    break;
                case "HKEY_USERS":
                    rk = Microsoft.Win32.Registry.Users;
                    break;
                case "HKEY_CURRENT_CONFIG":
                    rk = Microsoft.Win32.Registry.CurrentConfig;
                    break;
            }
            return rk;
        }

    }


}
