/*
 * Copies a file to a new path and writes any failure to the shared log instead of throwing, so
 * callers get no sign that the copy failed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IxteNor
{
    public class FileUtils
    {

        public static void copyFile(string oldPath, string newPath)
        {
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(oldPath);
                // CopyTo without an overwrite flag fails when newPath already exists, and that
                // case lands in the general catch below.
                fileInfo.CopyTo(newPath);
            }
            catch (UnauthorizedAccessException unAuthAccessException)
            {
                Logger.getInstance().log("Unauthorized accesss exception occurred while copying file. " + unAuthAccessException.Message);
            }
            catch (Exception e)
            {
                Logger.getInstance().log("Exception occurred while copying file. " + e.Message);
            }
        }
    }
}
