using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using IxteNor;
using Microsoft.Win32;
using Xunit;

namespace IxteNor.Tests
{
    /// <summary>
    /// Points HKCU\Software\Wellarex\APPDATA_DIR at a fresh temporary folder for the tests, so
    /// they leave the user's own app data folder alone, and puts the old value back at the end.
    /// </summary>
    [CollectionDefinition("AppData")]
    public class AppDataFixture : IDisposable, ICollectionFixture<AppDataFixture>
    {
        public const string SubKey = @"Software\Wellarex";
        public const string ValueName = "APPDATA_DIR";
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "IxteNor.Tests-" + Guid.NewGuid());
        private readonly object originalValue;

        public AppDataFixture()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SubKey))
            {
                originalValue = key.GetValue(ValueName);
                key.SetValue(ValueName, Dir);
            }
            RegistryUtils.ensureAppDataFolder();
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SubKey))
            {
                if (originalValue == null)
                {
                    key.DeleteValue(ValueName, false);
                }
                else
                {
                    key.SetValue(ValueName, originalValue);
                }
            }
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Drops the Logger singleton, so the next one reads the app data folder and its
        /// Wellarex.config afresh.
        /// </summary>
        public static Logger newLogger()
        {
            typeof(Logger).GetField("logger", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return Logger.getInstance();
        }

        /// <summary>
        /// Waits for Postman to drain the spool into appDataDir/postman.log and returns the line
        /// that holds marker.
        /// </summary>
        public static string postmanLine(string appDataDir, string marker)
        {
            string logPath = Path.Combine(appDataDir, "postman.log");
            for (int i = 0; i < 200; i++)
            {
                string line = File.Exists(logPath) ? File.ReadAllLines(logPath).FirstOrDefault(l => l.Contains(marker)) : null;
                if (line != null)
                {
                    return line;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("Postman did not log " + marker);
        }
    }
}
