/*
 * Contract for a WS-Management helper that holds its connection settings as read-write properties
 * and offers calls for profile data, node license status, version numbers and trap destination
 * setup.
 */
using System;
using System.Text;

namespace OOBHelper
{
    public interface IWsman
    {
        /// <summary>
        /// Encoding is held as a string name, not as a System.Text.Encoding object.
        /// </summary>
        String Encoding { set; get; }
        String IpAddress { set; get; }
        String Password { set; get; }
        int Port { set; get; }
        Object ProfileNameArrayObj { set; get; }
        Boolean SkipCACheck { set; get; }
        Boolean SkipCNCheck { set; get; }
        int TimeOut { set; get; }
        String UserName { set; get; }

        Scripting.DictionaryClass GetProfileDictionary();
        ILicenseUsageMetrics GetNodeLicenseStatus(String productName, String productVersion, String featureName, String deviceServiceTag);
        String GetHelperUtilityName();
        int GetDllMajorVersion();
        int GetDllMinorVersion();
        /// <summary>
        /// Unlike the ITrapConfiguration method, this one takes no session argument.
        /// </summary>
        String ConfigureTrapDestination(String MSIPlist, String MSFQDN);
        void ClearProfileDictionary();
    }
}
