using Microsoft.Win32;

namespace BelneLia.TorroRex.Utility
{
    public static class RegKeyHelper
    {
        private const string VALVARIA_FILE_REGKEY = @"SOFTWARE\BelneLia\VALVARIA\1.0";

        /// <summary>
        /// Assays can be imported from Spiral XML files when the user's VALVARIA key has the value
        /// LoadFromSpiral set to 1.
        /// </summary>
        public static bool CanLoadFromSpiral()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VALVARIA_FILE_REGKEY))
            {
                return key != null && object.Equals(key.GetValue("LoadFromSpiral"), 1);
            }
        }
    }
}
