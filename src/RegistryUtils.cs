using Microsoft.Win32;

namespace IxteNor
{
    public class RegistryUtils
    {
        /// <summary>
        /// Records &lt;ApplicationData&gt;/Wellarex in HKCU when no value is set yet, then makes
        /// sure the folder exists.
        /// </summary>
        public static void ensureAppDataFolder()
        {
            string appDataDirPath = RegistryReader.getWellarexAppDataDir();
            if (string.IsNullOrEmpty(appDataDirPath))
            {
                appDataDirPath = RegistryWriter.setWellarexAppDataDir();
            }
            // An empty path means the registry write failed, so no folder is created.
            if (!string.IsNullOrEmpty(appDataDirPath) && !System.IO.Directory.Exists(appDataDirPath))
            {
                System.IO.Directory.CreateDirectory(appDataDirPath);
            }
        }
    }
}
