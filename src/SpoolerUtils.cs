/*
 * Queues telemetry messages as small files in a .spool folder and starts the Postman helper with
 * that folder. Each message is a comma-separated list of KEY=value pairs. It starts with a time
 * stamp, then the user id, project id, assembly version, source and message type from
 * GetMsgRequiredParts, then the fields for that message kind. sendMessage writes one file per
 * message and then starts the helper, so callers only build the text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace IxteNor
{
    public enum MessageType
    {
        SStatusChanged, Analysis, TrendAnalysis, Exception, Error
    }
    public enum TelemetrySource
    {
        DESKTOP, VSEXTENSION, CONSOLE, TEST, DEFAULT
    }
    public class SpoolerUtils
    {
        private static string SPOOL = ".spool";

        public static void sendMessage(string text, string appDataDirPath = "")
        {
            // An empty folder argument means the folder from RegistryReader.
            if (string.IsNullOrEmpty(appDataDirPath))
            {
                appDataDirPath = RegistryReader.getWellarexAppDataDir();
            }
            string spoolerDirPath = Path.Combine(appDataDirPath, SPOOL);

            TelemetryUtils.ensureFolderExists(spoolerDirPath);
            // A fresh GUID name per message keeps repeated or concurrent messages from overwriting
            // each other's files.
            string fileName = Path.Combine(spoolerDirPath, getAFileName());
            writeMsgInFile(text, fileName);
            TelemetryUtils.invokePostman(spoolerDirPath);
        }

        private static void writeMsgInFile(string text, string filename)
        {
            // The stamp has minute precision, so messages from the same minute carry the same
            // time. A failed write is dropped silently, and the helper is still started
            // afterwards.
            text = "time=" + DateTime.Now.ToString("dMMMyyyyHHmm") + "," + text;
            try
            {
                System.IO.File.WriteAllText(filename, text);
            }
            catch (Exception)
            {
            }
        }

        public static void ReportSmellStatusChange(string solutionPath, string smellGuid, string smellName, string smellCause,
                    string oldStatus, string newStatus, string msgSource)
        {
            // SCAUSE carries only the part of the cause before its first period.
            sendMessage(SpoolerUtils.GetMsgRequiredParts(solutionPath, MessageType.SStatusChanged.ToString(), msgSource) + ",SID=" + smellGuid +
               ",SNAME=" + smellName + ",SCAUSE=" + getFirstPart(smellCause) +
                ",OLDSTATUS=" + oldStatus + ",NEWSTATUS=" + newStatus);
        }

        private static string getFirstPart(string smellCause)
        {
            if (string.IsNullOrEmpty(smellCause))
            {
                return "";
            }
            // Example: "Method too long. Split it." gives "Method too long". Text with no period
            // is returned whole.
            int index = smellCause.IndexOf(".");
            if (index >= 0)
            {
                return smellCause.Substring(0, index);
            }
            return smellCause;
        }

        public static string GetMsgRequiredParts(string solutionPath, string msgType, string source)
        {
            string projId = "";
            // A solutionPath of exactly "Trend" is sent as the project id itself, without the
            // lookup that would otherwise store a new id for it.
            if (solutionPath.Equals("Trend"))
            {
                projId = "Trend";
            }
            else
            {
                projId = TelemetryUtils.getProjectId(solutionPath);
            }
            // Both id lookups may create and store new ids on first use. VER is the version of the
            // assembly running this code.
            return "UID=" + TelemetryUtils.getCurrentUserId() + ",PID=" + projId +
            ",VER=" + Assembly.GetExecutingAssembly().GetName().Version + ",SRC=" + source + ",MSGTYPE=" + msgType;
        }

        private static string getAFileName()
        {
            return Guid.NewGuid().ToString() + ".msg";
        }
    }
}
