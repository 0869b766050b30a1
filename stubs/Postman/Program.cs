// Stand-in for Postman.exe, the product's separate program that drains the telemetry spool.
// It sends nothing over the network: each message is appended to postman.log in the app data
// folder (the spool folder's parent) as "<service URL> <text>", and its .msg file is deleted.
using System.IO;
using System.Threading;

namespace Postman
{
    public class Program
    {
        /// <summary>
        /// Arguments: the service URL and the spool folder. Under Mono the library starts one
        /// Postman per message, so each one drains only while it holds the lock on postman.log.
        /// </summary>
        public static void Main(string[] args)
        {
            string url = args[0];
            string spoolDir = Path.GetFullPath(args[1]);
            string logPath = Path.Combine(Path.GetDirectoryName(spoolDir), "postman.log");
            using (FileStream logStream = new FileStream(logPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                while (!tryLock(logStream))
                {
                    Thread.Sleep(20);
                }
                logStream.Seek(0, SeekOrigin.End);
                StreamWriter writer = new StreamWriter(logStream) { AutoFlush = true };
                foreach (string msgPath in Directory.GetFiles(spoolDir, "*.msg"))
                {
                    writer.WriteLine(url + " " + File.ReadAllText(msgPath));
                    File.Delete(msgPath);
                }
            }
        }

        private static bool tryLock(FileStream stream)
        {
            try
            {
                stream.Lock(0, 1);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
