/*
 * Gathers management data from a remote device over WS-Management for COM callers and answers
 * per-device license checks. The caller sets the connection properties and profile names, then
 * calls GetProfileDictionary. OpenSession builds an HTTPS session, each profile is enumerated, and
 * GetWSManData turns every returned XML item into a Data record. Those records are grouped in a
 * fresh DataEnumerator and stored in a Scripting dictionary under the profile name. Failures in
 * the public operations are logged by CaptureExeption to a file named after the device address,
 * and the operation returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WSManAutomation;
using Scripting;
using System.Collections;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.EnterpriseServices;
using System.Reflection;

namespace OOBHelper
{
    /// <summary>
    /// The component uses just-in-time activation without pooling; GetProfileDictionary clears
    /// DeactivateOnReturn so that the fields outlive the call.
    /// </summary>
    [JustInTimeActivation(true)]
    [ProgId("OOBHelper.Wsman")]
    [ObjectPooling(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Wsman : ServicedComponent,IWsman
    {
        /// <summary>
        /// These hold session flag values fetched from the WS-Man API. OpenSession resets each to 0
        /// on every call and sets it only when its option is chosen.
        /// </summary>
        private int m_flagSkipCNCheck;
        private int m_flagUTF8Encoding;
        private int m_flagSkipCACheck;

        private ILicenseDataSource licenseDS;
        
        /// <summary>
        /// GetWSManData replaces this with a new enumerator on each call, and GetProfileDictionary
        /// reads it right afterwards.
        /// </summary>
        private IDataEnumerator dataEnumerator;

        public string UserName { get; set; }

        public string Password { get; set; }

        public string IpAddress { get; set; }
        
        /// <summary>
        /// Expected to hold an array of profile resource strings; a null value or a non-string
        /// element makes GetProfileDictionary log and return null.
        /// </summary>
        public object ProfileNameArrayObj { get; set; }
        
        public Boolean SkipCNCheck { get; set; }

        public Boolean SkipCACheck { get; set; }

        public string Encoding { get; set; }

        public int Port { get; set; }

        public int TimeOut { get; set; }
        
        /// <summary>
        /// Kept as a field so that GetProfileDictionary's outer finally can release the COM object
        /// created by OpenSession.
        /// </summary>
        private IWSManConnectionOptions objConnectionOptions;
        
        public DateTime startTimeStamp;
        public DateTime endTimeStamp;
        public DateTime errorTimeStamp;

        /// <summary>
        /// Set true at the start of each public operation so that the first error log written
        /// during it includes the start timestamp.
        /// </summary>
        public bool timeStampFlag;

        private DictionaryClass profileDictionary;
        
        #region IWsman Members
        public Wsman()
        {
            licenseDS = DataSourceManager.GetDataSource();    
        }

        /// <summary>
        /// Drains the enumerator, loading each item as XML with external resolution disabled. The
        /// document's first child node is the record, and each of its children becomes one entry
        /// keyed by local name, with the namespace prefix dropped and the inner text as value. A
        /// record with two A elements holding 1 and 2 yields A=1 and A_0=2. Records with no
        /// children add nothing.
        /// </summary>
        public void GetWSManData(object enumeratedData, string profileName)
        {
            String strXMLResult = string.Empty;
            XmlDocument xmlDoc = null;
            Data data = null;

            XmlNode nodeOfInterest = null;

            // enumeratedData must be the enumerator returned by IWSManSession.Enumerate; any other
            // object fails this cast.
            WSManAutomation.IWSManEnumerator objEnum = (WSManAutomation.IWSManEnumerator)enumeratedData;
            dataEnumerator = new DataEnumerator();
            
            while (!objEnum.AtEndOfStream)
            {
                data = new Data();
                strXMLResult = objEnum.ReadItem();
                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // Malformed item XML throws here and reaches GetProfileDictionary's catch, which
                // discards the whole result.
                xmlDoc.LoadXml(strXMLResult);
                
                nodeOfInterest = xmlDoc.FirstChild;
                
                if (nodeOfInterest.HasChildNodes)
                {
                    for (int i = 0; i < nodeOfInterest.ChildNodes.Count; i++)
                    {
                        string localName = nodeOfInterest.ChildNodes[i].LocalName;                        
                        data.addData(localName, nodeOfInterest.ChildNodes[i].InnerText);
                    }
                    dataEnumerator.AddObject(data);
                }
            }
        }

        /// <summary>
        /// Opens a session to the device from the connection properties.
        /// </summary>
        private IWSManSession OpenSession()
        {
            WSManAutomation.WSManClass objWsMan = new WSManAutomation.WSManClass();
            
            objConnectionOptions = (WSManAutomation.IWSManConnectionOptions)objWsMan.CreateConnectionOptions();
            
            objConnectionOptions.UserName = UserName;
            
            objConnectionOptions.Password = Password;

            int sessionFlags = 0;
            m_flagSkipCNCheck = m_flagUTF8Encoding = m_flagSkipCACheck = 0;
            
            if (SkipCNCheck)
            {
                m_flagSkipCNCheck = objWsMan.SessionFlagSkipCNCheck();
            }
            // The value is upper-cased before comparing, so utf-8 matches while UTF8 does not.
            if (!string.IsNullOrEmpty(Encoding) && Encoding.ToUpper().Equals(HelperConstants.UTF_ENCODING))
            {
                m_flagUTF8Encoding = objWsMan.SessionFlagUTF8();
            }
            if (SkipCACheck)
            {
                m_flagSkipCACheck = objWsMan.SessionFlagSkipCACheck();
            }                
            
            // Basic authentication with username and password credentials is always requested;
            // unused optional flags contribute 0 to the OR.
            sessionFlags = m_flagUTF8Encoding |
                             objWsMan.SessionFlagUseBasic() |
                             m_flagSkipCNCheck |
                             m_flagSkipCACheck |
                             objWsMan.SessionFlagCredUsernamePassword();                

            // The connection is always HTTPS, with host and port joined by a colon, so host1 with
            // Port 443 gives host1:443 after the https prefix.
            string strConnection = HelperConstants.HTTPS_HEADER
                                   + IpAddress
                                   + HelperConstants.COLON
                                   + Port.ToString();
            
            return (WSManAutomation.IWSManSession)objWsMan.CreateSession(strConnection,
                                            sessionFlags,
                                            objConnectionOptions);
        }

        /// <summary>
        /// Builds a new dictionary mapping each non-empty profile name to its DataEnumerator and
        /// replaces profileDictionary with it. The dictionary is empty when the session is null or
        /// the array has no elements. The method returns null after logging if anything throws.
        /// </summary>
        public DictionaryClass GetProfileDictionary()
        {
            // Holds the trimmed profile being processed so that an error log names it; it stays
            // empty when the failure comes before the loop.
            string errmsg = string.Empty;
           
            try
            {
                timeStampFlag = true;
                startTimeStamp = System.DateTime.Now;

                IWSManSession objWsManSession = OpenSession();

                profileDictionary = new DictionaryClass();
                
                if (objWsManSession != null)
                {
                    try
                    {
                        Array profileNameArray = (Array) ProfileNameArrayObj;
                        
                        if (profileNameArray.Length > 0)
                        {
                            foreach (string profileName in profileNameArray)
                            {
                                if (!string.IsNullOrEmpty(profileName))
                                {
                                    // The trimmed name is the resource URI passed to Enumerate,
                                    // but the dictionary key below is the untrimmed original.
                                    errmsg = profileName.Trim();
                                    GetWSManData(objWsManSession.Enumerate(errmsg,
                                                                           string.Empty,
                                                                           string.Empty,
                                                                           0),
                                                                           errmsg);
                                    // dataEnumerator now holds the group just built, and because
                                    // each GetWSManData call creates a new one, no two profiles
                                    // share a value.
                                    object value = dataEnumerator;
                                    object key = profileName;
                                    profileDictionary.Add(ref key, ref value);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (Marshal.IsComObject(objWsManSession))
                        {
                            Marshal.ReleaseComObject(objWsManSession);
                        }
                        // Leaving DeactivateOnReturn false keeps this JIT-activated instance alive
                        // after return, so profileDictionary remains for ClearProfileDictionary.
                        System.EnterpriseServices.ContextUtil.DeactivateOnReturn = false;
                    }
                }                
                return profileDictionary;
            }
            catch (Exception e)
            {
                errorTimeStamp = System.DateTime.Now;
                CaptureExeption(e, errmsg);
                return null;
            }
            finally
            {
                // The null check covers a first call that failed before OpenSession assigned the
                // options.
                if (objConnectionOptions != null && Marshal.IsComObject(objConnectionOptions))
                {
                    Marshal.ReleaseComObject(objConnectionOptions);
                }                
            }
        }

        public string ConfigureTrapDestination(string MSIPlist, string MSFQDN)
        {
            try
            {
                timeStampFlag = true;
                startTimeStamp = System.DateTime.Now;
                // Any exception is logged with MSIPlist in the profile field, and null is
                // returned.
                return new TrapConfiguration().ConfigureTrapDestination(OpenSession(), MSIPlist, MSFQDN);
            }
            catch (Exception e)
            {
                errorTimeStamp = System.DateTime.Now;
                CaptureExeption(e, MSIPlist);
                return null;
            }
        }

        public void ClearProfileDictionary()
        {
            if (profileDictionary != null)
            {
                profileDictionary.RemoveAll();
            }
        }

        /// <summary>
        /// ex must not be null, because Message and StackTrace are read without a check. The log
        /// records the connection settings except the password, and each call writes its own file
        /// named from the address and a new GUID.
        /// </summary>
        public void CaptureExeption(Exception ex,string profileName)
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

            ExceptionMsg.Append(errorTimeStamp.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- Error occurance Time Stamp ----");            

            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.Append(" ----- Info Details: " + "IP= " + IpAddress);
            ExceptionMsg.Append(" Profile Name= " + profileName);
            ExceptionMsg.Append(" SkipCACheck Value= " + SkipCACheck);
            ExceptionMsg.Append(" SkipCNCheck Value= " + SkipCNCheck);            
            ExceptionMsg.Append(" Encoding= " + Encoding);
            ExceptionMsg.AppendLine(" User Name= " + UserName);

            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.Append(" ----- Message: ");
            ExceptionMsg.AppendLine(ex.Message);
            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.Append(" ----- Stack Trace Info: ");
            ExceptionMsg.AppendLine(ex.StackTrace);
            ExceptionMsg.Append(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:ffff tt"));
            ExceptionMsg.AppendLine(" ----- End of error info ----");

            // Dots and colons become underscores and a null address becomes empty, so a.b.c.d
            // yields a name containing a_b_c_d.
            string logFilePath = dirPath
                                 + HelperConstants.WSMAN_LOG_FILE
                                 + (IpAddress ?? string.Empty).Replace(".", "_").Replace(":", "_")
                                 + "_{" + Guid.NewGuid() + "}"
                                 + ".log";
            File.AppendAllText(logFilePath, ExceptionMsg.ToString());
        }

        public int GetDllMajorVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
        }

        public int GetDllMinorVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;
        }

        public string GetHelperUtilityName()
        {
            // The full display name includes the assembly name, version, culture and public key
            // token.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().FullName;
        }

        public ILicenseUsageMetrics GetNodeLicenseStatus(string productName, string productVersion, string featureName, string deviceServiceTag)
        {
            // Delegates to the per-device overload of the chosen data source; in simulated mode
            // the result reports a license allotted.
            ILicenseUsageMetrics licenseUsage = licenseDS.issueLicenseCommand(productName, productVersion, featureName, deviceServiceTag);
            return licenseUsage;
        }
        #endregion

    }
}
