/*
 * Checks the telemetry spool: a message is written as a .msg file under the target folder's
 * .spool, and the draining program appends it to postman.log as "<service URL> <text>" and deletes
 * the file. Smell status changes are spooled with user, project and version ids and each field
 * named.
 */
using System;
using System.IO;
using IxteNor;
using Xunit;

namespace IxteNor.Tests
{
    [Collection("AppData")]
    public class SpoolerTests
    {
        [Fact]
        public void sendMessageSpoolsTimedTextThatPostmanDrains()
        {
            string otherDir = Path.Combine(AppDataFixture.Dir, "other");
            SpoolerUtils.sendMessage("marker-send", otherDir);

            string line = AppDataFixture.postmanLine(otherDir, "marker-send");
            // The text is prefixed with "time=", a stamp, and a comma.
            Assert.Matches(@"^http://telemetry\.example/download/ws\.xml time=\d{1,2}\w{3}\d{8},marker-send$", line);
            // Every drained message file has been deleted.
            Assert.Empty(Directory.GetFiles(Path.Combine(otherDir, ".spool"), "*.msg"));
        }

        [Fact]
        public void reportSmellStatusChangeSpoolsEveryFieldWithTheCauseCutAtItsFirstDot()
        {
            string solution = Path.Combine(AppDataFixture.Dir, "Smelly.sln");
            string smellId = Guid.NewGuid().ToString();
            // The cause is cut at its first dot, so "Long method. Has 80 lines. Split it" goes out
            // as "Long method".
            SpoolerUtils.ReportSmellStatusChange(solution, smellId, "Long method", "Long method. Has 80 lines. Split it",
                "Open", "Fixed", TelemetrySource.TEST.ToString());

            // The fresh smell id serves as the marker because no other line can hold it.
            string line = AppDataFixture.postmanLine(AppDataFixture.Dir, smellId);
            Assert.Contains(",UID=" + TelemetryUtils.getCurrentUserId() + ",PID=" + TelemetryUtils.getProjectId(solution) + ",VER=", line);
            Assert.EndsWith(",SRC=TEST,MSGTYPE=SStatusChanged,SID=" + smellId
                + ",SNAME=Long method,SCAUSE=Long method,OLDSTATUS=Open,NEWSTATUS=Fixed", line);
        }
    }
}
