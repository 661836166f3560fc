/*
 * Contract for a data source that can be connected and whose license operations are all overloads
 * of issueLicenseCommand, told apart only by the count and types of their parameters.
 */
using System;

namespace OOBHelper
{
    public interface ILicenseDataSource
    {
        Boolean ConnectToDataSource();

        String issueLicenseCommand();

        Boolean issueLicenseCommand(Boolean flag);

        void issueLicenseCommand(String persistFolderPath);

        void issueLicenseCommand(String url, String timeoutSeconds);

        ILicenseUsageMetrics issueLicenseCommand(String productName, String productVersion, String featureName);
        /// <summary>
        /// Adds a device service tag to the product, version and feature arguments.
        /// </summary>
        ILicenseUsageMetrics issueLicenseCommand(String productName, String productVersion, String featureName, String deviceServiceTag);
    }
}
