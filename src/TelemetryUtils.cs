/*
 * Keeps anonymous ids for telemetry in a .config folder inside the app data folder: one user id in
 * user.dat and one id per solution path in projects.dat. Each id is created on first request and
 * reused afterwards. The code also creates per-project folders named by those ids and starts the
 * Postman helper on a spool folder, passing it the service address. Folder errors only go to the
 * local log and id file errors are swallowed, so callers still get an id when it couldn't be
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace IxteNor
{
    public class TelemetryUtils
    {
        private const string WELLAREX_WS_URL = "http://telemetry.example/download/ws.xml";
        private static string CONFIG = ".config";
        private static string USER_ID_FILE = "user.dat";
        private static string PROJECTS_FILE = "projects.dat";
        private static string POSTMAN = "Postman";
        private static string SPOOL = ".spool";
        private const string PROJECTS = "Projects";

        public static void ensureTelemetrySetup(string appDataDirPath = "")
        {
            if (string.IsNullOrEmpty(appDataDirPath))
            {
                appDataDirPath = RegistryReader.getWellarexAppDataDir();
            }
            // Only the user id is set up here; project ids are created lazily by getProjectId.
            ensureUserId(appDataDirPath);
        }

        public static string getCurrentUserId()
        {
            // Reads user.dat on every call and creates it when it is missing, so this call can
            // also write a file.
            return ensureUserId(RegistryReader.getWellarexAppDataDir());
        }

        public static void invokePostman()
        {
            string spoolerPath = Path.Combine(RegistryReader.getWellarexAppDataDir(), SPOOL);
            ensureFolderExists(spoolerPath);
            TelemetryUtils.invokePostman(spoolerPath);
        }

        internal static void invokePostman(string spoolerPath)
        {
            // The helper starts only when no process with that name is running. It is looked up
            // next to this assembly, and a failure to start isn't caught here, so it reaches the
            // caller, including sendMessage.
            if (Process.GetProcessesByName(POSTMAN).Length == 0)
            {
                Process proc = new Process();
                string currentAssemblyDirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc.StartInfo.FileName = Path.Combine(currentAssemblyDirPath, POSTMAN + ".exe");
                // The spool path is quoted so that a path with spaces stays a single argument.
                proc.StartInfo.Arguments = WELLAREX_WS_URL + " \"" + spoolerPath + "\"";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.Start();
            }
        }

        public static string getProjectId(string solutionName, string appDataDirPath = "")
        {
            if (string.IsNullOrEmpty(appDataDirPath))
            {
                appDataDirPath = RegistryReader.getWellarexAppDataDir();
            }
            // Example: the first call for C:\s\App.sln appends the line C:\s\App.sln,P<guid> and
            // returns P<guid>, and later calls read it back. Names compare exactly, so the same
            // solution spelt with different case or slashes gets a second id.
            string cfgPath = Path.Combine(appDataDirPath, CONFIG);
            ensureFolderExists(cfgPath);
            string prjsFilePath = Path.Combine(cfgPath, PROJECTS_FILE);
            if (File.Exists(prjsFilePath))
            {
                Dictionary<string, string> projIds = getProjectsDictionary(prjsFilePath);
                if (projIds.ContainsKey(solutionName))
                {
                    return projIds[solutionName];
                }
                else
                {
                    // If the append fails, the new id is still returned but not stored, so the
                    // next call tries again with another.
                    return writeNewProjId(prjsFilePath, solutionName);
                }
            }
            else
            {
                // AppendText creates projects.dat when it is missing.
                return writeNewProjId(prjsFilePath, solutionName);
            }
        }

        private static Dictionary<string, string> getProjectsDictionary(string filePath)
        {
            // A read failure leaves the map empty, which makes getProjectId issue a fresh id.
            Dictionary<string, string> nameIdMap = new Dictionary<string, string>();
            try
            {
                string[] allLines = File.ReadAllLines(filePath);
                foreach (string line in allLines)
                {
                    // Splits at the last comma only, since a solution path may contain commas but
                    // an id never does.
                    var nameAndId = Regex.Split(line, ",(?=[^,]*$)");
                    // A line with no comma yields a single part and is skipped.
                    if (nameAndId.Length == 2)
                    {
                        // When a name appears more than once, the first line wins.
                        if (!nameIdMap.ContainsKey(nameAndId[0]))
                            nameIdMap.Add(nameAndId[0], nameAndId[1]);
                    }
                }
            }
            catch (Exception)
            {
            }
            return nameIdMap;
        }

        private static string writeNewProjId(string prjsFilePath, string solutionName)
        {
            // The default GUID text is 36 characters with hyphens, so each id is 37 characters
            // long and starts with P.
            string prjId = "P" + Guid.NewGuid().ToString();
            try
            {
                using (System.IO.StreamWriter writer = File.AppendText(prjsFilePath))
                {
                    writer.WriteLine(solutionName + "," + prjId);
                }
            }
            catch (Exception)
            {
            }
            return prjId;
        }

        public static string getProjectFolderPath(string solutionName)
        {
            // Creates Projects\<id> under the app data folder, making both levels if they are
            // absent, so the id from getProjectId also names the project's folder.
            string projId = getProjectId(solutionName);
            string projectsFolder = Path.Combine(RegistryReader.getWellarexAppDataDir(), PROJECTS);
            ensureFolderExists(projectsFolder);
            string projDirPath = Path.Combine(projectsFolder, projId);
            ensureFolderExists(projDirPath);
            return projDirPath;
        }

        internal static void ensureFolderExists(string dirPath)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception)
            {
                // Only the plain local log is used, and the exception is swallowed, so the caller
                // goes on and later file operations in the missing folder fail in their own
                // handlers.
                Logger.getInstance().log("Exception occurred while checking/creating a folder.");
            }
        }

        private static string ensureUserId(string appDataDirPath)
        {
            string userId = "";
            string cfgPath = Path.Combine(appDataDirPath, CONFIG);
            ensureFolderExists(cfgPath);
            string userIdFilePath = Path.Combine(cfgPath, USER_ID_FILE);
            if (File.Exists(userIdFilePath))
            {
                try
                {
                    // Content is used as read, without trimming, so a trailing newline in the file
                    // becomes part of the id.
                    userId = File.ReadAllText(userIdFilePath);
                }
                catch (Exception) { }
                // An empty or unreadable file is treated like a missing one: a new GUID is made
                // and written back.
                if (String.IsNullOrEmpty(userId))
                {
                    userId = Guid.NewGuid().ToString();
                    try
                    {
                        File.WriteAllText(userIdFilePath, userId);
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                // If the write fails, the new id is still returned, so each later call makes a
                // different one until a write succeeds.
                userId = Guid.NewGuid().ToString();
                try
                {
                    File.WriteAllText(userIdFilePath, userId);
                }
                catch (Exception) { }
            }
            return userId;
        }
    }
}
