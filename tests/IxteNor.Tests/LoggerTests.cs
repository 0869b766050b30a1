/*
 * Checks where the logger writes and what it sends on. Each test rebuilds the singleton so that it
 * reads the fixture's app data folder and any Wellarex.config afresh. Error entries keep their
 * full text in the local file, while the spooled copy carries ids, version and source, with file
 * paths masked.
 */
using System.IO;
using IxteNor;
using Xunit;

namespace IxteNor.Tests
{
    [Collection("AppData")]
    public class LoggerTests
    {
        [Fact]
        public void logAndLogAllAppendToTheLogFileInLogs()
        {
            // A fresh instance, so an earlier test's configured folder cannot leak in.
            Logger logger = AppDataFixture.newLogger();
            logger.log("first line");
            logger.logAll("second line");

            // With no config file, the log folder is Logs under the app data folder.
            Assert.Equal(Path.Combine(AppDataFixture.Dir, "Logs"), Path.GetDirectoryName(logger.getFileName()));
            string text = File.ReadAllText(logger.getFileName());
            Assert.Contains(" - first line", text);
            Assert.Contains(" - second line", text);
        }

        [Fact]
        public void wellarexConfigNamesTheLogFolderAndLinesWithTwoEqualsAreSkipped()
        {
            string configPath = Path.Combine(AppDataFixture.Dir, "Wellarex.config");
            string configured = Path.Combine(AppDataFixture.Dir, "configured");
            try
            {
                // The first line splits into three parts on '=' and is skipped, and the Other key
                // is ignored, so only the third line sets the folder.
                File.WriteAllLines(configPath, new[] { "Log folder path = a=b", "Other = x", "Log folder path = " + configured });
                Assert.Equal(configured, Path.GetDirectoryName(AppDataFixture.newLogger().getFileName()));
                // The logger creates a configured folder that does not exist yet.
                Assert.True(Directory.Exists(configured));
            }
            finally
            {
                File.Delete(configPath);
                // Rebuilt after the config is deleted, so later tests log under Logs again.
                AppDataFixture.newLogger();
            }
        }

        [Fact]
        public void telemetryLogKeepsTheFullTextLocallyAndSpoolsItWithPathsMasked()
        {
            Logger logger = AppDataFixture.newLogger();
            string solution = Path.Combine(AppDataFixture.Dir, "Logged.sln");
            logger.log(@"marker-log failed on C:\work\dir\a.cs and D:\b.txt", LogMsgType.ERROR, solution, TelemetrySource.TEST);

            Assert.Contains(@"marker-log failed on C:\work\dir\a.cs and D:\b.txt", File.ReadAllText(logger.getFileName()));
            string line = AppDataFixture.postmanLine(AppDataFixture.Dir, "marker-log");
            // Both drive-letter paths come out as "<some file>", and SRC and MSGTYPE are the enum
            // names.
            Assert.EndsWith(",PID=" + TelemetryUtils.getProjectId(solution) + ",VER=" + typeof(Logger).Assembly.GetName().Version
                + ",SRC=TEST,MSGTYPE=ERROR,MSG=marker-log failed on <some file> and <some file>", line);
        }
    }
}
