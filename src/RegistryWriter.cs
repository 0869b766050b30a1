/*
 * Stores a per-user data folder path, placed under the roaming ApplicationData folder, in the
 * current user's registry, and reports the folder of the executing assembly.
 */
using Microsoft.Win32;
using System;
using System.IO;
namespace IxteNor
{
    public class RegistryWriter
    {
        private static string APPDATA_DIR = "APPDATA_DIR";
        private static string REG_SUB_KEY = "Software\\Wellarex";
        
        public static string setWellarexAppDataDir()
        {
            string wellarexDirPath = "";
            try
            {
                // CreateSubKey opens the key or creates it, and SetValue overwrites any earlier
                // value. The returned path stays empty when the key is null or anything throws,
                // and ensureAppDataFolder then skips creating the folder.
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(REG_SUB_KEY))
                {
                    if (rk != null)
                    {
                        wellarexDirPath = Path.Combine(getAppDataDir(), "Wellarex");
                        rk.SetValue(APPDATA_DIR, wellarexDirPath);
                    }
                }
            }
            catch (Exception e)
            {
                // The failure goes to the local log and is also queued as telemetry through the
                // four-argument log.
                Logger.getInstance().log("Exception occurred while writing install dir value to windows registry. " 
                    + e.Message, LogMsgType.EXCEPTION, "", TelemetrySource.DEFAULT);
            }
            return wellarexDirPath;
        }

        private static string getAppDataDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public static string getAssemblyFolderLocation()
        {
            string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Location is empty for an assembly loaded from a byte array, so that case returns an
            // empty string instead of a folder.
            if (assemblyLocation.Length > 0)
            {
                return Path.GetDirectoryName(assemblyLocation);
            }
            return "";
        }
    }
}
