/*
 * Holds fixed values for setting up the licensing proxy: a settings file name, the key names URL,
 * Product and Version, a timeout and a relative service path.
 */
using System;

namespace Torritix.Connections.LicensingClient.Proxy
{
    static internal class Constants
    {
        public const string SettingsFile = "ConnectionSettings.xml";
        public const string URL = "URL";
        public const int TimeOut = 30000;
        public const string Product = "Product";
        public const string Version = "Version";
        public const string WebServiceRelativePath = "Web/LicenseService.asmx";
    }
}
