/*
 * Holds the outcome of one license query as plain values. A producer fills it through the set
 * methods, and consumers read it back through the ILicenseUsageMetrics getters. The setters accept
 * any int or bool without checks, and each getter returns whatever was last set.
 */
using System.Runtime.InteropServices;
using System.EnterpriseServices;

namespace OOBHelper
{
    /// <summary>
    /// No class interface is generated, so COM clients reach this object through
    /// ILicenseUsageMetrics, which declares only the getters.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class LicenseUsageMetrics : ServicedComponent, ILicenseUsageMetrics
    {
        /// <summary>
        /// Every field starts at zero or false, so a value that was never set reads the same as an
        /// explicit zero or false.
        /// </summary>
        private int responseCode = 0;

        private int errorCode = 0;

        private int numOfLicsInUse = 0;

        private int totalNodeLicenses = 0;

        private bool nodeLicenseAllotedFlag = false;

        private int licenseHealth = 0;

        public void setResponseCode(int value)
        {
            responseCode = value;
        }

        public void setErrorCode(int value)
        {
            errorCode = value;
        }

        public void setNumOfInUseLicensesForFeature(int numOfLicsInUse)
        {
            this.numOfLicsInUse = numOfLicsInUse;
        }

        public void setTotalNodeLicensesForFeature(int totalNodeLicenses)
        {
            this.totalNodeLicenses = totalNodeLicenses;
        }

        public void setNodeLicenseAllotted(bool nodeLicenseAllotedFlag)
        {
            this.nodeLicenseAllotedFlag = nodeLicenseAllotedFlag;
        }

        public int getResponseCode()
        {
            return responseCode;
        }

        public int getErrorCode()
        {
            return errorCode;
        }

        public int getNumOfInUseLicensesForFeature()
        {
            return numOfLicsInUse;
        }

        public int getTotalNodeLicensesForFeature()
        {
            return totalNodeLicenses;
        }

        public bool hasNodeLicenseAllotted()
        {
            return nodeLicenseAllotedFlag;
        }

        public int getLicenseHealth()
        {
            return licenseHealth;
        }

        public void setLicenseHealth(int licenseHealth)
        {
            this.licenseHealth = licenseHealth;
        }
    }
}
