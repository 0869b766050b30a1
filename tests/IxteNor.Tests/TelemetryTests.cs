/*
 * Checks the ids used in telemetry. The user id lives in .config/user.dat and is read back
 * unchanged, and ensureTelemetrySetup replaces an empty file with a new id. Each solution path
 * gets a "P" id, recorded as "path,id" in .config/projects.dat, and its own folder under Projects.
 * The name "Trend" instead maps to the fixed id Trend and is never recorded.
 */
using System.IO;
using IxteNor;
using Xunit;

namespace IxteNor.Tests
{
    [Collection("AppData")]
    public class TelemetryTests
    {
        [Fact]
        public void userIdIsKeptInUserDatAndRenewedWhenEmpty()
        {
            string userFile = Path.Combine(AppDataFixture.Dir, ".config", "user.dat");
            string userId = TelemetryUtils.getCurrentUserId();
            // The file holds the id and nothing else.
            Assert.Equal(userId, File.ReadAllText(userFile));
            Assert.Equal(userId, TelemetryUtils.getCurrentUserId());

            File.WriteAllText(userFile, "");
            TelemetryUtils.ensureTelemetrySetup();
            Assert.NotEmpty(File.ReadAllText(userFile));
            // The renewed id differs from the one that was emptied.
            Assert.NotEqual(userId, TelemetryUtils.getCurrentUserId());
        }

        [Fact]
        public void aSolutionKeepsItsIdAndFolderWhileAnotherGetsANewOne()
        {
            string first = Path.Combine(AppDataFixture.Dir, "First.sln");
            string firstId = TelemetryUtils.getProjectId(first);
            Assert.StartsWith("P", firstId);
            // A second call for the same path returns the stored id rather than making a new one.
            Assert.Equal(firstId, TelemetryUtils.getProjectId(first));
            string secondId = TelemetryUtils.getProjectId(Path.Combine(AppDataFixture.Dir, "Second.sln"));
            Assert.NotEqual(firstId, secondId);
            // Each record is the solution path, a comma, and its id.
            Assert.Contains(first + "," + firstId, File.ReadAllLines(Path.Combine(AppDataFixture.Dir, ".config", "projects.dat")));

            string folder = TelemetryUtils.getProjectFolderPath(first);
            // The project folder is named after the id and is created on request.
            Assert.Equal(Path.Combine(AppDataFixture.Dir, "Projects", firstId), folder);
            Assert.True(Directory.Exists(folder));
        }

        [Fact]
        public void msgRequiredPartsMapTrendToAFixedProjectId()
        {
            string expected = "UID=" + TelemetryUtils.getCurrentUserId() + ",PID=Trend,VER="
                + typeof(SpoolerUtils).Assembly.GetName().Version + ",SRC=TEST,MSGTYPE=TrendAnalysis";
            Assert.Equal(expected, SpoolerUtils.GetMsgRequiredParts("Trend", "TrendAnalysis", "TEST"));
            string projectsFile = Path.Combine(AppDataFixture.Dir, ".config", "projects.dat");
            // No projects.dat record is made for Trend, and a missing file counts as having none.
            Assert.DoesNotContain("Trend,", File.Exists(projectsFile) ? File.ReadAllText(projectsFile) : "");
        }
    }
}
