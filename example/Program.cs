/*
 * Runs the library once against the solution file given as the first argument and prints the app
 * data folder, user id, project id, project folder and listed projects. Both ensure calls run
 * before any of these reads. It then copies the solution into its project folder, writes a plain
 * and an error log entry, and spools a smell status change.
 */
using System;
using System.IO;
using IxteNor;

namespace Example
{
    /// <summary>
    /// Does a caller's part: sets up the app data folder and telemetry, then uses each job on the
    /// solution file given as the one argument.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Made absolute because project ids are stored against the path text, so a relative
            // argument would get an id of its own.
            string solutionPath = Path.GetFullPath(args[0]);
            RegistryUtils.ensureAppDataFolder();
            TelemetryUtils.ensureTelemetrySetup();

            Console.WriteLine("App data folder: " + RegistryReader.getWellarexAppDataDir());
            Console.WriteLine("User id: " + TelemetryUtils.getCurrentUserId());
            Console.WriteLine("Project id: " + TelemetryUtils.getProjectId(solutionPath));
            string projectFolder = TelemetryUtils.getProjectFolderPath(solutionPath);
            Console.WriteLine("Project folder: " + projectFolder);
            foreach (string project in ProjectUtils.getProjects(solutionPath))
            {
                Console.WriteLine("C# project: " + project);
            }

            // The copy never overwrites, so on a later run the earlier copy stays and the failure
            // is only logged.
            FileUtils.copyFile(solutionPath, Path.Combine(projectFolder, Path.GetFileName(solutionPath)));
            Logger.getInstance().log("Example ran on " + solutionPath);
            Logger.getInstance().log(@"Example failed to read C:\work\a.cs", LogMsgType.ERROR, solutionPath, TelemetrySource.CONSOLE);
            // The cause is cut at its first dot before spooling, so it goes out as "Long method".
            SpoolerUtils.ReportSmellStatusChange(solutionPath, Guid.NewGuid().ToString(), "Long method",
                "Long method. Has 80 lines", "Open", "Resolved", TelemetrySource.CONSOLE.ToString());
            Console.WriteLine("Log file: " + Logger.getInstance().getFileName());
        }
    }
}
