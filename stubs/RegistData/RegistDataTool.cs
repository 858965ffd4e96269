// Stand-in for RegistData, which no registry serves here: one string value a name, kept under a
// key of the current user's registry.
using Microsoft.Win32;

namespace RegistData
{
    public static class RegistDataTool
    {
        private const string KeyPath = @"Software\TELTENO";

        /// <summary>
        /// The value stored under name, or null when there is none.
        /// </summary>
        public static string GetRegistData(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        public static void WTRegedit(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
