/*
 * Answers licensing calls with fixed success values instead of contacting a license service; it is
 * used when a registry switch is on. ConnectToDataSource reads the switch through Read, which logs
 * registry failures via this class's own CaptureException. Read sets the timestamp fields that
 * CaptureException prints, so Read must run before any log is written. Configuration calls do
 * nothing, and the initialized check reports true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Scripting;
using System.IO;

namespace OOBHelper
{
    public class SimulatedLicenseDataSource : ILicenseDataSource
    {
        /// <summary>
        /// These three fields carry state from Read into CaptureException. The flag makes the start
        /// line appear only in the first log written after each Read.
        /// </summary>
        public bool timeStampFlag;
        public DateTime startTimeStamp;
        public DateTime errorTimeStamp;


        public bool ConnectToDataSource()
        {
            bool byPassLicensing = false;

            bool readByPassLic = Read("ByPassLicensing");

            if (readByPassLic == true)
                byPassLicensing = true;

            return byPassLicensing;
        }


        public bool Read(string keyName)
        {
            
            string keyValue = "";
            RegistryKey rk = null;

            timeStampFlag = true;
            startTimeStamp = System.DateTime.Now;

            //  Opening the registry key 
            rk = Registry.LocalMachine.OpenSubKey("Software\\Torritix Computer Corporation\\Torritix Server Management Pack Suites");

            //  Open failed 
            if (rk == null)
                return false;

            try
            {
                //  Get the key's value 
                keyValue = (string)rk.GetValue(keyName);


                // The match is case-sensitive: True or 1 leave bypass off, and a missing value
                // reads as null and also returns false.
                if (keyValue == "true")
                    return true;
                else
                    return false;

            }
            catch (Exception e)
            {
                // A value stored as a non-string type, such as a DWORD, fails the string cast and
                // lands here, so it is logged and treated as off.
                errorTimeStamp = System.DateTime.Now;
                
                CaptureException(e, "Exception reading key value: " + keyName);

                return false;
            }
        }



        public void CaptureException(Exception ex, string msg)
        {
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
                ExceptionMsg.Append(startTimeStamp.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
                ExceptionMsg.AppendLine(" ----- Method Call Intitalization Time Stamp ----");
                timeStampFlag = false;
            }

            // errorTimeStamp is assigned only in Read's catch block; on any other path it keeps
            // its earlier value or the default DateTime.
            ExceptionMsg.Append(errorTimeStamp.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- Error occurance Time Stamp ----");

            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            // Info Details and msg are appended without a line break, so the message text and the
            // next timestamp share one line.
            ExceptionMsg.Append(" ----- Info Details: ");
            ExceptionMsg.Append(msg);

            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.Append(" ----- Message: ");
            if (ex != null)
            {
                ExceptionMsg.AppendLine(ex.Message);
                ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
                ExceptionMsg.Append(" ----- Stack Trace Info: ");
                ExceptionMsg.AppendLine(ex.StackTrace);
            }
            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- End of error info ----");

            // Unlike HelperUtility, every simulated-mode report appends to one fixed file.
            string logFilePath = dirPath + "/WelvoZa_Simulation.log";
            File.AppendAllText(logFilePath, ExceptionMsg.ToString());
        }




        public ILicenseUsageMetrics issueLicenseCommand(string productName, string productVersion, string featureName)
        {
            // Response and error codes of 0 match the success value LicenseDataSource checks, and
            // 20 in use against a total of int.MaxValue keeps usage far below capacity.
            LicenseUsageMetrics licenseUsage = new LicenseUsageMetrics();
            licenseUsage.setResponseCode(0);
            licenseUsage.setErrorCode(0);
            licenseUsage.setNumOfInUseLicensesForFeature(20);
            licenseUsage.setTotalNodeLicensesForFeature(int.MaxValue);
            licenseUsage.setLicenseHealth(0);
            return licenseUsage;
        }

        public ILicenseUsageMetrics issueLicenseCommand(string productName, string productVersion, string featureName, string deviceServiceTag)
        {
            LicenseUsageMetrics licenseUsage = new LicenseUsageMetrics();
            licenseUsage.setResponseCode(0);
            licenseUsage.setErrorCode(0);
            // Every device request reports a license allotted with no error.
            licenseUsage.setNodeLicenseAllotted(true);
            return licenseUsage;
        }

        public void issueLicenseCommand(string persistFolderPath)
        {
        }

        public string issueLicenseCommand()
        {
            // Returns an empty URL rather than null.
            return "";
        }

        public void issueLicenseCommand(string url, string timeoutSeconds)
        {
        }

        /// <summary>
        /// Reports an initialized client whatever the flag.
        /// </summary>
        public bool issueLicenseCommand(bool flag)
        {
            return true;
        }
    }
}
