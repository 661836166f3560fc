/*
 * Shared string pieces for log paths, connection URLs and encoding checks. The folder and file
 * values begin with a slash so they can be appended straight onto the SystemRoot value or onto
 * each other.
 */
namespace OOBHelper
{
    public class HelperConstants
    {
        public const string NOT_APPLICABLE = "NA";
        public const string CIM_V2 = "CIMV2/";
        public const string UTF_ENCODING = "UTF-8";
        public const string HTTPS_HEADER = "https://";
        public const string HTTP_HEADER = "http://";
        public const string COLON = ":";
        public const string SYSTEM_ROOT = "SystemRoot";
        public const string MP_ERROR_LOG_FOLDER = "/WelvoZa_Logs";
        public const string TEMP_FOLDER = "/Temp";
        public const string WSMAN_LOG_FILE = "/WelvoZa_";
		public const string LICENSING_LOG_FILE = "/VendorLicensingExceptions";


    }
}
