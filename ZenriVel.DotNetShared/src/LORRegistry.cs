/*
 * Reads settings from the current user's registry hive under a fixed root key. The key-name
 * helpers append a section name and then a key name to that root. GetStringValue opens a subkey
 * and falls back to a default when the key or value is absent. DMXListenerPort chains two reads: a
 * version string selects the network subkey whose port value is used, with 8837 when either is
 * missing.
 */
using Microsoft.Win32;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// To retrieve registry values stored by the software in the
    /// Windows registry.
    /// </summary>
    public static class LORRegistry
    {

        private const int DEFAULT_LISTENER_PORT = 8837;

        /// <summary>
        /// An empty keyName returns the root alone, with no trailing separator.
        /// </summary>
        private static string LORKeyName(string keyName)
        {
            string name = @"Software\Light-O-Rama";
            if (!string.IsNullOrEmpty(keyName))
            {
                name += @"\" + keyName;
            }
            return name;
        }

        private static string SharedKeyName(string keyName)
        {
            return LORKeyName(@"Shared") + @"\" + keyName;
        }

        private static string SEKeyName(string keyName)
        {
            return LORKeyName(@"Editor") + @"\" + keyName;
        }

        public static string PEKeyName(string keyName)
        {
            return LORKeyName(@"PixelEditor") + @"\" + keyName;
        }

        public static string GetStringValue(string subkey, string name, string defaultValue = "")
        {
            string value = string.Empty;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey))
            {
                // A missing key and a missing value both give defaultValue.
                value = (key == null) ? defaultValue : (string)key.GetValue(name, defaultValue);
            }
            return value;
        }

        internal static string GetDirectory(string dircode)
        {
            return GetStringValue(LORKeyName(@"Shared"), dircode, "");
        }

        /// <summary>
        /// Listener port stored for the current network version (8837 by default).
        /// </summary>
        public static int DMXListenerPort
        {
            get
            {
                int port;
                string netverVal = GetStringValue(SharedKeyName("NetVersion"), "Ver");
                if (string.IsNullOrEmpty(netverVal))
                    return DEFAULT_LISTENER_PORT;

                // A Ver of "3" reads DMXListenerPort from the Network3 subkey of the shared
                // section.
                string netKey = "Network" + netverVal;
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SharedKeyName(netKey)))
                {
                    port = (key == null) ? DEFAULT_LISTENER_PORT : (int)key.GetValue("DMXListenerPort", DEFAULT_LISTENER_PORT);
                }
                return port;
            }
        }
    }
}
