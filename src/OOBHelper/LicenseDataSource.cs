/*
 * Implements the licensing backend on the LicenseManager API, with each issueLicenseCommand
 * overload mapped to one API call. The two metric overloads parse the version string into a float
 * and copy the numeric response fields into a LicenseUsageMetrics object. When the response code
 * is nonzero, they log the full context through HelperUtility.CaptureException. The remaining
 * overloads pass their arguments straight through, and ConnectToDataSource returns true.
 */
using System;
using Torritix.Connections.LicensingClient;
using Torritix.Connections.LicensingClient.Proxy;
using Torritix.Connections.LicensingClient.Response;

namespace OOBHelper
{
    public class LicenseDataSource : ILicenseDataSource
    {
        public bool ConnectToDataSource()
        {
            return true;
        }

        public ILicenseUsageMetrics issueLicenseCommand(string productName, string productVersion, string featureName)
        {
            LicenseUsageMetrics licenseUsage = new LicenseUsageMetrics();

            float pv = 0;
            // A null or empty version becomes 0. Otherwise Convert.ToSingle parses with the
            // current culture, so 1.5 parses only where the decimal separator is a period, and
            // non-numeric text throws FormatException before any API call.
            if (productVersion != null && productVersion != string.Empty)
                pv = Convert.ToSingle(productVersion);
                       
            LicenseStatistics licResponse = LicenseManager.ViewLicenseStatistics(productName, pv, featureName);

            // Response code and error type are stored as their integer enum values.
            int responseCode = (int)licResponse.ResponseCode;
            licenseUsage.setResponseCode(responseCode);

            int errorCode = (int)licResponse.ErrorType;
            licenseUsage.setErrorCode(errorCode);

            int numOfInUseLicensesForFeature = licResponse.LicensesAllocatedForFeature;
            licenseUsage.setNumOfInUseLicensesForFeature(numOfInUseLicensesForFeature);

            int totalCapacity = licResponse.TotalCapacity;
            licenseUsage.setTotalNodeLicensesForFeature(totalCapacity);

            int licenseHealth = (int)licResponse.LicenseHealth;
            licenseUsage.setLicenseHealth(licenseHealth);

            // A response code of 0 counts as success. Any other value writes a new log file
            // holding the exception carried by the response, which may be null, plus every field
            // read above.
            if (responseCode != 0)
            {
                var le = licResponse.LicensingException;
                HelperUtility.CaptureException(le, "productName: " + productName
                                               + ", productVersion: " + productVersion
                                               + ", featureName: " + featureName
                                               + ", responseCode in devicehelper: " + responseCode
                                               + ", errorCode in devicehelper: " + errorCode
                                               + ", numOfInUseLics = " + numOfInUseLicensesForFeature
                                               + ", totalCapacity = " + totalCapacity
                                               + ", licenseHealth = " + licenseHealth);
            }

            return licenseUsage;
        }

        public ILicenseUsageMetrics issueLicenseCommand(string productName, string productVersion, string featureName, string deviceServiceTag)
        {
            LicenseUsageMetrics licenseUsage = new LicenseUsageMetrics();

            float pv = 0;
            if (productVersion != null && productVersion != string.Empty)
                pv = Convert.ToSingle(productVersion);

            // Unlike the statistics query, this overload requests a license for the device named
            // by deviceServiceTag. Its metrics record only the codes and whether a license was
            // allotted.
            LicenseStatistics licResponse = LicenseManager.GetLicense(productName, pv, featureName, deviceServiceTag, 1);

            int responseCode = (int) licResponse.ResponseCode;
            licenseUsage.setResponseCode(responseCode);

            int errorCode = (int) licResponse.ErrorType;            
            licenseUsage.setErrorCode(errorCode);

            // Allotted is true only for ResponseCode.Success, so any other code reports no
            // license.
            licenseUsage.setNodeLicenseAllotted(licResponse.ResponseCode == ResponseCode.Success ? true : false);

            if (responseCode != 0)
            {
                var le = licResponse.LicensingException;
                HelperUtility.CaptureException(le, "productName: " + productName
                                               + ", productVersion: " + productVersion
                                               + ", featureName: " + featureName
                                               + ", deviceServiceTag: " + deviceServiceTag
                                               + ", responseCode in devicehelper: " + responseCode
                                               + ", errorCode in devicehelper: " + errorCode);
            }

            return licenseUsage;
        }

        public void issueLicenseCommand(string persistFolderPath)
        {
            LicenseManager.Initialize(persistFolderPath);
        }

        public string issueLicenseCommand()
        {
            return LicenseManager.GetConnectionUrl();
        }

        public void issueLicenseCommand(string url, string timeoutSeconds)
        {
            // int.Parse needs an integer string: 30 works, while 30.5 or null throws before
            // Configure is called.
            LicenseManager.Configure(url, int.Parse(timeoutSeconds), null);
        }

        public bool issueLicenseCommand(bool flag)
        {
            // The flag argument is ignored and only distinguishes this overload.
            return LicenseManager.IsInitialized();
        }
    }
}
