/*
 * Read-only view of a license query result: response and error codes, feature license counts, node
 * allotment and health.
 */
using System;

namespace OOBHelper
{
    public interface ILicenseUsageMetrics
    {
        int getResponseCode();
        int getErrorCode();
        int getNumOfInUseLicensesForFeature();
        int getTotalNodeLicensesForFeature();
        Boolean hasNodeLicenseAllotted();
        int getLicenseHealth();
    }
}
