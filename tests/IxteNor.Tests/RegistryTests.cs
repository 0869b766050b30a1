using System;
using System.IO;
using IxteNor;
using Microsoft.Win32;
using Xunit;

namespace IxteNor.Tests
{
    [Collection("AppData")]
    public class RegistryTests
    {
        [Fact]
        public void ensureAppDataFolderRecordsTheDefaultOnlyWhenNoValueIsSet()
        {
            string kept = Path.Combine(AppDataFixture.Dir, "kept");
            try
            {
                Registry.CurrentUser.CreateSubKey(AppDataFixture.SubKey).SetValue(AppDataFixture.ValueName, kept);
                RegistryUtils.ensureAppDataFolder();
                Assert.Equal(kept, RegistryReader.getWellarexAppDataDir());
                Assert.True(Directory.Exists(kept));

                Registry.CurrentUser.CreateSubKey(AppDataFixture.SubKey).DeleteValue(AppDataFixture.ValueName);
                RegistryUtils.ensureAppDataFolder();
                string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Wellarex");
                Assert.Equal(expected, RegistryReader.getWellarexAppDataDir());
                Assert.True(Directory.Exists(expected));
            }
            finally
            {
                Registry.CurrentUser.CreateSubKey(AppDataFixture.SubKey).SetValue(AppDataFixture.ValueName, AppDataFixture.Dir);
            }
        }
    }
}
