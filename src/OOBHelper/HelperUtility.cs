/*
 * Writes diagnostic text under the Temp folder of the SystemRoot directory, creating that folder
 * and the log folder below it when they are absent. CaptureException formats an exception and a
 * context message into timestamped sections and writes each report to its own GUID-named file.
 * DebugLog appends one line per call to a single shared file. Both methods are static and keep no
 * state between calls.
 */
using System;
using System.IO;
using System.Text;

namespace OOBHelper
{
    class HelperUtility
    {
        public static void CaptureException(Exception ex,string msg)
        {

            // timeStampFlag is a local that starts true, so every report opens with the
            // initialization timestamp line.
            bool timeStampFlag = true;
            DateTime startTimeStamp = DateTime.Now;
            DateTime errorTimeStamp = DateTime.Now;

            // If SystemRoot is unset, the variable is null and the concatenation yields only the
            // Temp path, rooted at the current drive.
            string rootDir = System.Environment.GetEnvironmentVariable(HelperConstants.SYSTEM_ROOT);
            rootDir = rootDir + HelperConstants.TEMP_FOLDER;

            if (!Directory.Exists(rootDir))
            {
                Directory.CreateDirectory(rootDir);
            }

            string dirPath = rootDir + HelperConstants.MP_ERROR_LOG_FOLDER;

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            StringBuilder ExceptionMsg = new StringBuilder();

            if (timeStampFlag)
            {
                ExceptionMsg.AppendLine();
                // Timestamps use a 12-hour clock with AM/PM and four fractional-second digits.
                ExceptionMsg.Append(startTimeStamp.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
                ExceptionMsg.AppendLine(" ----- Method Call Intitalization Time Stamp ----");
                timeStampFlag = false;
            }

            ExceptionMsg.Append(errorTimeStamp.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- Error occurance Time Stamp ----");

            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- Info Details: ");
            ExceptionMsg.AppendLine(msg);

            ExceptionMsg.AppendLine(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.Append(" ----- Message: ");
            // With a null exception, only the message and end lines are written, and the end
            // timestamp continues on the Message line.
            if (ex != null)
            {
                ExceptionMsg.AppendLine(ex.Message);
                ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
                ExceptionMsg.Append(" ----- Stack Trace Info: ");
                ExceptionMsg.AppendLine(ex.StackTrace);
            }
            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- End of error info ----");

            // A fresh GUID per call gives every report its own file, so concurrent reports do not
            // interleave.
            string logFilePath = dirPath + 
                                HelperConstants.LICENSING_LOG_FILE 
                                + "_{" + Guid.NewGuid() + "}"
                                + ".log";
            File.AppendAllText(logFilePath, ExceptionMsg.ToString());
        }

        public static void DebugLog(string msg)
        {
            DateTime startTimeStamp = DateTime.Now;
            DateTime errorTimeStamp = DateTime.Now;

            string rootDir = System.Environment.GetEnvironmentVariable(HelperConstants.SYSTEM_ROOT);
            rootDir = rootDir + HelperConstants.TEMP_FOLDER;

            if (!Directory.Exists(rootDir))
            {
                Directory.CreateDirectory(rootDir);
            }

            string dirPath = rootDir + HelperConstants.MP_ERROR_LOG_FOLDER;

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            string logFilePath = dirPath +
                                 HelperConstants.LICENSING_LOG_FILE
                                 + ".log";
            // Appends msg with a CRLF terminator and creates the file on first use.
            File.AppendAllText(logFilePath, msg + "\r\n");
        }
    }
}
