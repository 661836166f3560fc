/*
 * Exposes license-client setup and usage queries to COM callers. Each call is forwarded to the
 * data source chosen once in the constructor, so every method on an instance reaches the same
 * simulated or real backend.
 */
using System.Runtime.InteropServices;
using System.EnterpriseServices;

namespace OOBHelper
{
    [ClassInterface(ClassInterfaceType.None)]
    public class LicenseConfiguration : ServicedComponent, ILicenseConfiguration
    {
        private ILicenseDataSource licenseDS;
        #region ILicenseConfiguration members

        public LicenseConfiguration()
        {
            licenseDS = DataSourceManager.GetDataSource();
        }
        /// <summary>
        /// The single-string overload is selected here; the real source passes the folder to
        /// LicenseManager.Initialize.
        /// </summary>
        public void InitializeLicenseClient(string persistFolderPath)
        {
            licenseDS.issueLicenseCommand(persistFolderPath);
        }

        /// <summary>
        /// The false argument only selects the bool overload; neither data source reads it.
        /// </summary>
        public bool IsLicenseClientInitialized()
        {
            return licenseDS.issueLicenseCommand(false);
        }

        public void ConfigureLicenseWebServer(string url, string timeoutSeconds)
        {
            licenseDS.issueLicenseCommand(url, timeoutSeconds);
        }

        public string GetLicenseWebServerURL()
        {
            return licenseDS.issueLicenseCommand();
        }

        public ILicenseUsageMetrics GetLicenseUsageMetricsForFeature(string productName, string productVersion, string featureName)
        {
            return licenseDS.issueLicenseCommand(productName, productVersion, featureName);
        }

        #endregion
    }
}
