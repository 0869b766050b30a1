/*
 * Writes timestamped lines to one log file per process, and through the four-argument log also
 * queues an anonymised copy as a telemetry message. The single, lazily created instance takes its
 * folder from a key in a config file under the RegistryReader folder, or else uses a Logs
 * subfolder there. It creates that folder and empties a file named for the minute it started. Each
 * write reopens and closes the file, and file errors in the plain log calls are swallowed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace IxteNor
{
    public enum LogMsgType
    {
        EXCEPTION, INFO, ERROR
    }

    public class Logger
    {
        /// <summary>
        /// Reassigned and disposed on each log call, so it holds no open stream between calls.
        /// </summary>
        StreamWriter writer;
        static Logger logger;
        string defaultLogPath = "";
        private const bool LOGALL_ENABLED = true;
        private string logFileName;
        private string logFolderPath;
        private const string CONFIG_FILE = "Wellarex.config";
        private const string LOG_FOLDER_STR = "Log folder path";
        private Logger()
        {
            defaultLogPath = Path.Combine(RegistryReader.getWellarexAppDataDir(), "Logs");
            try
            {
                initializeLogFileName();
                // Creates the file, or truncates one of the same name, so a start within the same
                // minute as an earlier one empties that earlier file.
                File.WriteAllText(Path.Combine(logFolderPath, logFileName), "");
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception)
            {
            }
        }

        private void initializeLogFileName()
        {
            string folderPath = getLogFolderPath();
            try
            {
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }
            }
            catch (Exception)
            {
                // If the configured folder can't be checked or created, the default is created and
                // used instead. If CreateDirectory throws here, the exception reaches the
                // constructor's catch, and the folder and file name stay null.
                if (!folderPath.Equals(defaultLogPath))
                {
                    System.IO.Directory.CreateDirectory(defaultLogPath);
                    folderPath = defaultLogPath;
                }
            }
            logFolderPath = folderPath;
            // Day without a leading zero, abbreviated month name of the current culture,
            // four-digit year, then hour and minute in 24-hour form, so the name changes at most
            // once a minute.
            logFileName = "log_" + DateTime.Now.ToString("dMMMyyyyHHmm") + ".txt";
        }

        private string getLogFolderPath()
        {
            Path.Combine(RegistryReader.getWellarexAppDataDir(), "Logs");
            try
            {
                string appDataDir = RegistryReader.getWellarexAppDataDir();
                if (appDataDir != null)
                {
                    using (StreamReader configReader = File.OpenText(Path.Combine(appDataDir, CONFIG_FILE)))
                    {
                        while (!configReader.EndOfStream)
                        {
                            // A line counts only when it splits on '=' into exactly two parts, so
                            // a value containing '=' is ignored, and the first matching line wins.
                            // A missing file throws and falls through to the default below.
                            string[] keyVal = configReader.ReadLine().Split('=');
                            if (keyVal.Length == 2 && keyVal[0].Trim().Equals(LOG_FOLDER_STR))
                                return keyVal[1].Trim();
                        }
                    }
                    return defaultLogPath;
                }
                else
                {
                    return defaultLogPath;
                }
            }
            catch (Exception)
            {
                return defaultLogPath;
            }
        }

        public static Logger getInstance()
        {
            if (logger == null)
            {
                logger = new Logger();
            }
            return logger;
        }
        public void log(string logText)
        {
            try
            {
                // Path.Combine throws on a null folder or name, and the catch absorbs it, so the
                // entry is dropped when construction failed.
                using (writer = File.AppendText(Path.Combine(logFolderPath, logFileName)))
                {
                    // The explicit \r\n plus WriteLine's own line end leaves a blank line after
                    // each entry.
                    writer.WriteLine(DateTime.Now.ToString() + " - " + logText + "\r\n");
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception)
            {
            }
        }

        public void log(string logText, LogMsgType msgType, string solutionPath, TelemetrySource source)
        {
            log(logText);
            // The full text goes to the local log, while only the anonymised text goes into the
            // queued message, placed after the header fields as MSG=.
            string anonymisedText = anonymiseText(logText);
            SpoolerUtils.sendMessage(SpoolerUtils.GetMsgRequiredParts(solutionPath, msgType.ToString(), source.ToString()) + ",MSG=" + anonymisedText);
        }

        private string anonymiseText(string logText)
        {
            // Matches a drive letter, a colon and backslash segments made of word characters and
            // dots, so C:\src\App.cs becomes <some file>. A segment ends at a space or hyphen, and
            // the rest of such a path stays in the text.
            Regex pathRegex = new Regex(@"\w:(\\[\w\d\.]+)+", RegexOptions.IgnoreCase);
            return pathRegex.Replace(logText, "<some file>");
        }

        public void logAll(string logText)
        {
            log(logText);

        }

        public string getFileName()
        {
            // Falls back to a bare relative name when construction failed before the path was set.
            if (logFolderPath != null && logFileName != null)
            {
                return Path.Combine(logFolderPath, logFileName);
            }
            return "log.txt";
        }
    }
}
