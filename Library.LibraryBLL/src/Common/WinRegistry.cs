using Microsoft.Win32;

namespace Library.Common
{
    /// <summary>
    /// The few registry calls the services make, for settings kept under the current user.
    /// </summary>
    public static class WinRegistry
    {
        #region Properties

        public static RegistryKey CurrentUser
        {
            get { return Registry.CurrentUser; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the sub key, creating it when it is missing so a value can be saved in it.
        /// </summary>
        public static RegistryKey OpenSubKey(RegistryKey parentKey, string strName, bool bIsWritable)
        {
            return parentKey.OpenSubKey(strName, bIsWritable) ?? parentKey.CreateSubKey(strName);
        }

        public static object GetValue(RegistryKey key, string strName, object defaultValue)
        {
            return key.GetValue(strName, defaultValue);
        }

        public static void SetValue(RegistryKey key, string strName, object value)
        {
            key.SetValue(strName, value);
        }

        #endregion
    }
}
