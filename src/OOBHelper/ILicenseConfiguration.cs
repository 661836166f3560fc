/*
 * Contract for starting a license client from a persist folder, pointing it at a web server with a
 * timeout, and querying usage metrics per feature.
 */
using System;

namespace OOBHelper
{
    public interface ILicenseConfiguration
    {
        void InitializeLicenseClient(String persistFolderPath);

        Boolean IsLicenseClientInitialized();

        /// <summary>
        /// The timeout is passed as a string, not as a number.
        /// </summary>
        void ConfigureLicenseWebServer(String url, String timeoutSeconds);

        String GetLicenseWebServerURL();

        ILicenseUsageMetrics GetLicenseUsageMetricsForFeature(String productName, String version, String featureName);
    }
}
