/*
 * Checks how the app data folder is chosen and what happens when the registry cannot be read. An
 * existing registry value is kept and its folder created. With no value, the folder under the
 * roaming application data path is recorded and created. The second test runs Example.exe in a
 * child process whose registry cannot open. The folder then reads as empty, the run still exits
 * normally, and the failure lands in a log file.
 */
using System;
using System.Diagnostics;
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
                // The folder named here does not exist yet, so the check below shows that
                // ensureAppDataFolder creates it.
                Registry.CurrentUser.CreateSubKey(AppDataFixture.SubKey).SetValue(AppDataFixture.ValueName, kept);
                RegistryUtils.ensureAppDataFolder();
                Assert.Equal(kept, RegistryReader.getWellarexAppDataDir());
                Assert.True(Directory.Exists(kept));

                Registry.CurrentUser.CreateSubKey(AppDataFixture.SubKey).DeleteValue(AppDataFixture.ValueName);
                // With the value deleted, the default folder is written back to the registry.
                RegistryUtils.ensureAppDataFolder();
                string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Wellarex");
                Assert.Equal(expected, RegistryReader.getWellarexAppDataDir());
                Assert.True(Directory.Exists(expected));
            }
            finally
            {
                // Restored so the other tests in the collection keep using the fixture folder.
                Registry.CurrentUser.CreateSubKey(AppDataFixture.SubKey).SetValue(AppDataFixture.ValueName, AppDataFixture.Dir);
            }
        }

        [Fact]
        public void anUnreadableRegistryGivesAnEmptyFolderAndTheFailureIsLogged()
        {
            // Mono keeps HKCU under $HOME/.mono, so no key can be opened while .mono is a file.
            string home = Directory.CreateDirectory(Path.Combine(AppDataFixture.Dir, "unreadable")).FullName;
            File.WriteAllText(Path.Combine(home, ".mono"), "");
            // An empty solution, so the run has no projects to list.
            File.WriteAllText(Path.Combine(home, "Some.sln"), "");
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe"), "Some.sln")
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = home
            };
            start.EnvironmentVariables["HOME"] = home;
            using (Process example = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the child.
                string output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                Assert.Equal(0, example.ExitCode);
                // An empty folder is printed, and exit code 0 shows the registry failure was not
                // thrown.
                Assert.StartsWith("App data folder: " + Environment.NewLine, output);
            }
            // With an empty app data folder, Logs ends up under the working directory, which is
            // home.
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(home, "Logs"))[0]);
            Assert.Contains("Exception occurred while reading install dir value from windows registry.", log);
        }
    }
}
