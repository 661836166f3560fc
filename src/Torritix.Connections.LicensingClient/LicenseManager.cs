using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Connections.LicensingClient.Proxy;
using Torritix.Connections.LicensingClient.Proxy.Helper;
using Torritix.Connections.LicensingClient.Response;
using Torritix.Connections.LicensingClient.Util;
using Torritix.Connections.LicensingClient.Caching;
using System.Net;
using LicensingException = Torritix.Connections.LicensingClient.Proxy.LicensingException;
namespace Torritix.Connections.LicensingClient
{
    /// <summary>
    /// Static entry point for the license API. Every call goes through the shared ConnectionManager
    /// and LicenseService singletons, so Configure must run before any server call.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Configures License Manager API to communicate with License Server via License Web service protocol. 
        /// </summary>
        /// <param name="Url">Web service URL excluding the asmx file name</param>
        /// <param name="timeout">Web service timeout value in seconds</param>
        /// <param name="credentials">Credentials to connect to the web service</param>
        public static void Configure(string Url, int timeout, ICredentials credentials)
        {
            // A null or empty URL leaves the connection untouched. Building the URI from an empty
            // base would otherwise fail inside Connect.
            if (Url != null && Url != string.Empty)
            {
                Configure(Url, timeout, credentials, false);
            }
        }

        /// <summary>
        /// Configures License Manager API to communicate with License Server via License Web service protocol. 
        /// </summary>
        /// <param name="Url">Web service URL excluding the asmx file name</param>
        /// <param name="timeout">Web service timeout value in seconds</param>
        /// <param name="credentials">Credentials to connect to the web service</param>
        /// <param name="byPassCache">True to force API to go alway to the server and bypass cache or False otherwise</param>
        public static void Configure(string Url, int timeout, ICredentials credentials, bool byPassCache)
        {
            // The local license cache is created only once, and only after Initialize has set a
            // file path. Without a path, requests always go to the server.
            if (Singleton<ConnectionManager>.Instance.LicenseCacheManager == null && ConnectionManager.FilePath != null && ConnectionManager.FilePath != string.Empty)
            {
                LicenseCacheManager licMgr = new LicenseCacheManager();
                Singleton<ConnectionManager>.Instance.LicenseCacheManager = licMgr;
            }
            // The connection is opened even when no cache was created. GetLicense then falls back
            // to the server on every call.
            Singleton<ConnectionManager>.Instance.Connect(Url, timeout, credentials, byPassCache);
        }

        /// <summary>
        /// Initializes Licensing Manager API with the path where the ConnectionSettings.xml file is placed.
        /// This xml stores the default Connection Settings to connect with license web service.
        /// This design helps to change the connection settings without re-compilation.
        /// </summary>
        /// <param name="filePath">Path where ConnectionSettings xml is placed</param>
        public static void Initialize(string filePath)
        {
            ConnectionManager.FilePath = filePath;
        }

        /// <summary>
        /// Check if the License Manager API client has been initialized with a default file path
        /// </summary>
        /// <returns>Returns true of the Lic Manager client has been initialized otherwise returns false</returns>

        public static bool IsInitialized()//validation for client initialisation
        {
            // Only a null path counts as not initialized. An empty string set through Initialize
            // still returns true.
            if(ConnectionManager.FilePath != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the string representation of Url stored in the .xml file
        /// </summary>
        /// <param name="filePath">Path where ConnectionSettings.xml file is placed</param>
        /// <returns>string representation of URL</returns>
        public static string GetConnectionUrl(string filePath)
        {
            // A URL given to Configure takes precedence over the settings file. The file is read
            // only while no connection has been made.
            if(ConnectionManager.BaseUrl != null)
            {
                return ConnectionManager.BaseUrl;
            }
            // Returns an empty string when the path is null or the settings file does not exist.
            string url = Helper.GetConnectionURL(filePath);
            return url;
        }

        /// <summary>
        /// Returns the string representation of Url stored in the .xml file
        /// </summary>
        /// <returns>string representation of URL</returns>
        public static string GetConnectionUrl()
        {
            if (ConnectionManager.BaseUrl != null)
            {
                return ConnectionManager.BaseUrl;
            }
            string url = Helper.GetConnectionURL(ConnectionManager.FilePath);
            return url;
        }

        
        /// <summary>
        /// Performs a sample test by contacting the server
        /// and ensuring that license web service is up and responds
        /// back to the license client in case the server could not be contacted
        /// </summary>
        /// <returns>Returns error or success code as per the server response</returns>
        public static LicenseStatistics TestLicense()
        {
            // Starts as a default object, so a successful call returns the default response code
            // and error type unchanged.
            LicenseStatistics lStats = new LicenseStatistics(); //useful for both the stat and license apis
            try
            {
                string response = Singleton<LicenseService>.Instance.TestLicense();
                // Only SoapException is caught here. Connection failures that come as WebException
                // reach the caller.
                Console.WriteLine(" Response is " + response);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Console.WriteLine(" Exception " + ex.Message);
                lStats.ResponseCode = ResponseCode.Failure;
                if (ex.Code != null)
                {
                    // The SOAP fault code is mapped by exact enum name. Any unknown code becomes
                    // Other.
                    lStats.ErrorType = Helper.GetErrorType(ex.Code.ToString());
                }
                else if (ex.Message.Contains("Unable to connect to the remote server"))
                {
                    lStats.ErrorType = ErrorType.ConnectionFailed;
                }
                else
                {
                    lStats.ErrorType = ErrorType.Other;
                }
            }
            return lStats; 
        }

        /// <summary>
        /// The cache key joins product, version, feature and service tag. noOfLicenses is not part
        /// of it, so a cached grant matches any requested count.
        /// </summary>
        private static String getLicPrimaryKey(string productName,float version,string featureName,string serviceTag,int noOfLicenses)
        {
            return productName + CachingConstants.licenseFieldDelim + version + CachingConstants.licenseFieldDelim + featureName + CachingConstants.licenseFieldDelim +serviceTag;
        }

        private static LicenseStatistics getLicenseFromServer(string productName,float version,string featureName,string serviceTag,int noOfLicenses)
        {
            LicenseStatistics lStats = new LicenseStatistics();
            LicenseResponse lr = Singleton<LicenseService>.Instance.GetLicense(productName, version, featureName, serviceTag, noOfLicenses);
            if (lr.isSuccess)
            {
                LicenseCachedObject lo = Helper.getClientResponse(lr);
                // The cached entry records the count requested here, not a count reported by the
                // server.
                lo.count = noOfLicenses;
                if (Singleton<ConnectionManager>.Instance.LicenseCacheManager != null)
                {
                    Singleton<ConnectionManager>.Instance.LicenseCacheManager.addLicensetoCache(getLicPrimaryKey(productName, version, featureName, serviceTag, noOfLicenses), lo);
                }
                lStats.LicensesAllocatedForFeature = noOfLicenses;
                lStats.ResponseCode = ResponseCode.Success;
                lStats.devicesNotAllocated = null;
                lStats.ErrorType = ErrorType.NoError;
            }
            else
            {
                lStats.devicesNotAllocated = lr.devicesnotallocated;
                // On a partial failure, the allocated count is the request minus the devices the
                // server rejected. For example, 10 requested with 3 rejected reports 7. This
                // assumes devicesnotallocated is not null.
                lStats.LicensesAllocatedForFeature = noOfLicenses - lr.devicesnotallocated.Length;
                if (lr.error == ResponseError.ConnectionFailed || lr.error == ResponseError.DatabaseException || lr.error == ResponseError.TransactionFailureException)
                {
                    if (lr.error == ResponseError.DatabaseException)
                    {
                        lStats.ErrorType = ErrorType.DatabaseException;
                        lStats.ResponseCode = ResponseCode.Unexpected;
                    }
                    else if (lr.error == ResponseError.TransactionFailureException)
                    {
                        lStats.ErrorType = ErrorType.TransactionFailureException;
                        // Transaction failures are refined by matching text in the server message,
                        // so a change in the server wording changes the reported error type.
                        if (lr.errorMessage.Contains("NoSufficientLicense"))
                        {
                            lStats.ResponseCode = ResponseCode.Failure;
                            lStats.ErrorType = ErrorType.NoSufficientLicenses;
                        }
                        else if (lr.errorMessage.Contains("LicenseDataNotFound"))
                        {
                            lStats.ResponseCode = ResponseCode.Failure;
                            lStats.ErrorType = ErrorType.LicenseDataNotFound;
                        }
                        else
                        {
                            lStats.ResponseCode = ResponseCode.Failure;
                            lStats.ErrorType = ErrorType.TransactionFailureException;
                        }
                    }
                    else if (lr.error == ResponseError.ConnectionFailed)
                    {
                        lStats.ErrorType = ErrorType.ConnectionFailed;
                        lStats.ResponseCode = ResponseCode.Unexpected;
                    }
                }
                else if (lr.error == ResponseError.NoSufficientLicenses)
                {
                    // Shortage reported as an error code gives NotAllowed, while shortage found in
                    // a transaction message gives Failure.
                    lStats.ResponseCode = ResponseCode.NotAllowed;
                    lStats.ErrorType = ErrorType.NoSufficientLicenses;
                }
                else if (lr.error == ResponseError.LicenseDataNotFound)
                {
                    lStats.ResponseCode = ResponseCode.Failure;
                    lStats.ErrorType = ErrorType.LicenseDataNotFound;
                }
                else
                {
                    lStats.ResponseCode = ResponseCode.Failure;
                    lStats.ErrorType = ErrorType.Other;
                }
            }
            return lStats;
        }

        /// <summary>
        /// Gets or Refreshes a license token for the specified server, product, feature and no of licenses
        /// </summary>
        /// <param name="productName">Product Name</param>
        /// <param name="version">Product Version</param>
        /// <param name="featureName">Feature Name</param>
        /// <param name="serviceTag">Service tag of the enterprise console</param>
        /// <param name="noOfLicenses">No of licenses required for the console</param>
        /// <returns>License Statistics object containing the no of licenses for feature depending on the response code</returns>
        public static LicenseStatistics GetLicense(string productName, float version, string featureName, string serviceTag, int noOfLicenses)
        {
            LicenseStatistics lStats = new Response.LicenseStatistics();
            LicenseCachedObject lo = null;
            try
            {
                // Bypass mode skips the cache read, but a successful server call still adds the
                // grant to the cache.
                if (Singleton<ConnectionManager>.Instance.isByPassCache)
                {
                    lStats = getLicenseFromServer(productName, version, featureName, serviceTag, noOfLicenses);
                }
                else
                {
                    if (Singleton<ConnectionManager>.Instance.LicenseCacheManager != null)
                    {
                        lo = Singleton<ConnectionManager>.Instance.LicenseCacheManager.getLicenseFromCache(getLicPrimaryKey(productName, version, featureName, serviceTag, noOfLicenses));
                    }
                    //if the license unique key is not there or we tried with invalid value, then we need to go to the server
                    if(lo == null )
                    {
                        lStats = getLicenseFromServer(productName, version, featureName, serviceTag, noOfLicenses);
                    }
                    else
                    {
                        // A cache hit reports the count asked for now, whatever count was stored
                        // with the cached entry.
                        lStats.LicensesAllocatedForFeature = noOfLicenses;
                        lStats.ResponseCode = ResponseCode.Success;
                        lStats.devicesNotAllocated = null;
                        lStats.ErrorType = ErrorType.NoError;
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                lStats.ResponseCode = ResponseCode.Failure;
                if (ex.Code != null)
                {
                    lStats.ErrorType = Helper.GetErrorType(ex.Code.ToString());
                }
                else if (ex.Message.Contains("Unable to connect to the remote server"))
                {
                    lStats.ErrorType = ErrorType.ConnectionFailed;
                }
                else if (ex.Message.Contains("NoSufficientLicense"))
                {
                    lStats.ErrorType = ErrorType.NoSufficientLicenses;
                }
                else
                {
                    lStats.ErrorType = ErrorType.Other;
                }
                lStats.LicensingException = new LicensingException(ex);
            }
            catch (Exception ex)
            {
                // These branches test the message first, so an unauthorized WebException maps to
                // AccessDenied. A WebException without 404 in its message leaves ErrorType at its
                // default.
                lStats.ResponseCode = ResponseCode.Failure;
                if (ex.Message.Contains("Unable to connect to the remote server"))
                {
                    lStats.ErrorType = ErrorType.ConnectionFailed;
                }
                else if(ex.Message.Contains("Unauthorized"))
                {
                    lStats.ErrorType = ErrorType.AccessDenied;
                }
                else if (ex is WebException)
                {
                    if (ex.Message.Contains("404"))
                    {
                        lStats.ErrorType = ErrorType.ConnectionFailed;
                    }
                }
                else
                {
                    lStats.ErrorType = ErrorType.Other;
                }
                lStats.LicensingException = new LicensingException(ex); ;
            }
            return lStats;
        }

        /// <summary>
        /// Imports the entitlement to the license tables in the database
        /// </summary>
        /// <param name="xmlData">Encrypted Byte array containing the serialized entitlement data</param>
        /// <param name="uc">License source type and version information needed for import</param>
        /// <returns>Returns false if there is an error while importing license else returns true</returns>
        public static bool ImportLicense(byte[] xmlData, UserContext uc)
        {
            bool isSuccess = false;
            try
            {
                // Any exception is written to the console and reported as false.
                isSuccess = Singleton<LicenseService>.Instance.ImportLicense(xmlData, uc);
            }
            catch (Exception ex)
            {
                Console.WriteLine(" Exception " + ex.Message);
            }
            return isSuccess;
        }

        /// <summary>
        /// Exports entitlements with the specified entitlement IDs
        /// </summary>
        /// <param name="entitlementIDs">Unqiue identifier for the Sales record</param>
        /// <param name="uc">License source type and version information needed for import</param>
        /// <returns></returns>
        public static string ExportLicense(List<string> entitlementIDs, UserContext uc)
        {
             try
            {
                Singleton<LicenseService>.Instance.ExportLicense(entitlementIDs.ToArray(), uc);
                Console.WriteLine(" Success ");
            }
            catch (Exception ex)
            {
                Console.WriteLine(" Exception " + ex.Message);
            }
            // Always returns an empty string. The export result from the service is not passed
            // back.
            return "";
        }

        
        /// <summary>
        /// Returns the overall license status for the display application by aggregating the license counts across all the
        /// sales and replicas for the specified display application
        /// </summary>
        /// <param name="productName">Product Name</param>
        /// <param name="version">Product Version</param>
        /// <param name="featureName">Feature Name</param>
        /// <returns>License Statistics encapsulating the information about the total, available and allocated licensed for a feature</returns>
        public static LicenseStatistics ViewLicenseStatistics(string productName, float version, string featureName)
        {
            LicenseStatistics lStats = new LicenseStatistics();
            LicenseUsageStatistics[] licData =  null;
            try
            {
                // The figures from all returned sales and replicas are summed into a single
                // statistics object.
                licData = Singleton<LicenseService>.Instance.ViewLicenseStatistics(productName, version, featureName);

                /**
                * Populates License Statistics information
                */
                if (licData != null && licData.Length > 0)
                {
                    lStats.ResponseCode = ResponseCode.Success;
                    lStats.NodeInUse = 0;
                    foreach (LicenseUsageStatistics eLic in licData)
                    {
                        // Int32.MaxValue marks an unlimited entry. It is left out of the in-use
                        // sum so the total does not overflow.
                        if (eLic.NodeInUse != Int32.MaxValue)
                        {
                            // ASSUMPTION THAT NODES WITH MAXVALUE DONT HAVE A REPLICA, so should not be included
                            lStats.NodeInUse = lStats.NodeInUse + eLic.NodeInUse;
                        }
                        // Once any entry has unlimited capacity, the total stays at Int32.MaxValue
                        // for the rest of the loop and available count follows it.
                        if (eLic.Capacity != Int32.MaxValue && lStats.TotalCapacity != Int32.MaxValue)
                        {
                            lStats.TotalCapacity = lStats.TotalCapacity + eLic.Capacity;
                            lStats.AvailableCount = lStats.AvailableCount + eLic.AvailableCount;
                        }
                        else
                        {
                            lStats.TotalCapacity = Int32.MaxValue;
                            lStats.AvailableCount = Int32.MaxValue;
                        }
                        Feature fNeeded = Helper.GetFeatureFromStatistics(eLic.featureList, featureName);
                        if (fNeeded != null)
                        {
                            lStats.LicensesAllocatedForFeature = lStats.LicensesAllocatedForFeature + fNeeded.consumedCount;
                        }
                    }
                    // Health is rated from in-use against capacity. A ratio up to 1.0 is green,
                    // above 1.0 is yellow and 1.2 or more is red. For example, 110 in use of 100
                    // is yellow and 120 is red. Unlimited capacity always stays green.
                    lStats.LicenseHealth = LicenseHealth.GREEN;
                    if (lStats.TotalCapacity <= 0)
                    {
                        lStats.LicenseHealth = LicenseHealth.RED;
                    }
                    else if (lStats.TotalCapacity != Int32.MaxValue)
                    {
                        double ratio = (double)lStats.NodeInUse / lStats.TotalCapacity;
                        if (ratio >= 1.2)
                            lStats.LicenseHealth = LicenseHealth.RED;
                        else if (ratio > (double)1)
                            lStats.LicenseHealth = LicenseHealth.YELLOW;
                    }
                    if (Singleton<ConnectionManager>.Instance.LicenseCacheManager != null)
                    {
                        // A change in the feature timestamp clears the cached grants, so later
                        // GetLicense calls go back to the server.
                        updateCache(productName, version, featureName, licData);
                    }
                }
                else
                {
                    // When no license data exists, every cached grant and feature timestamp is
                    // dropped, so no stale grant is served.
                    lStats.ResponseCode = ResponseCode.Failure;
                    lStats.ErrorType = ErrorType.LicenseDataNotFound;
                    lStats.LicenseHealth = LicenseHealth.RED;
                    if (Singleton<ConnectionManager>.Instance.LicenseCacheManager != null)
                    {
                        Singleton<ConnectionManager>.Instance.LicenseCacheManager.flushCache();
                    }
                    Singleton<FeatureState>.Instance.LicenseFeatureState.Clear();
                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                lStats.ResponseCode = ResponseCode.Failure;
                if (ex.Code != null)
                {
                    lStats.ErrorType = Helper.GetErrorType(ex.Code.ToString());
                    //Defensive check since there is no Custom error after the actual file type has been selected e.g: XML. SOAP
                    if (lStats.ErrorType.ToString().CompareTo("LicenseDataNotFound") == 0)
                    {
                        lStats.ResponseCode = ResponseCode.Failure;
                        lStats.ErrorType = ErrorType.LicenseDataNotFound;
                        lStats.LicenseHealth = LicenseHealth.RED;
                        if (Singleton<ConnectionManager>.Instance.LicenseCacheManager != null)
                        {
                            Singleton<ConnectionManager>.Instance.LicenseCacheManager.flushCache();
                        }
                        Singleton<FeatureState>.Instance.LicenseFeatureState.Clear();
                    }
                }
                else if (ex.Message.Contains("Unable to connect to the remote server"))
                {
                    lStats.ErrorType = ErrorType.ConnectionFailed;
                }
                else if(ex.Message.Contains("Unauthorized"))
                {
                    lStats.ErrorType = ErrorType.AccessDenied;
                }
                else
                {
                    lStats.ErrorType = ErrorType.Other;
                }
                lStats.LicensingException = new LicensingException(ex);
            }
            catch (Exception ex)
            {
                lStats.ResponseCode = ResponseCode.Failure;
                if (ex.Message.Contains("Unable to connect to the remote server"))
                {
                    lStats.ErrorType = ErrorType.ConnectionFailed;
                }
                else if (ex.Message.Contains("Unauthorized"))
                {
                    lStats.ErrorType = ErrorType.AccessDenied;
                }
                else if (ex is WebException)
                {
                    if (ex.Message.Contains("404"))
                    {
                        lStats.ErrorType = ErrorType.ConnectionFailed;
                    }
                }
                else
                {
                    lStats.ErrorType = ErrorType.Other;
                }
                lStats.LicensingException = new LicensingException(ex);
            }
            return lStats;
        }
        private static void updateCache(string productName,float version,string featureName,LicenseUsageStatistics[] licData)
        {
            // Reads the first entry only. Callers must pass a non-empty array whose feature list
            // contains the feature, or resFeature is null.
            Feature resFeature = Helper.GetFeatureFromStatistics(licData[0].featureList, featureName);
            if (licData != null && licData.Length > 0)
            {
                // The first view records the timestamp. Later views compare against it, and on a
                // mismatch they clear all features and the whole cache.
                if(Singleton<FeatureState>.Instance.LicenseFeatureState.ContainsKey(resFeature.FeatureName))
                {
                    if (Singleton<FeatureState>.Instance.LicenseFeatureState[resFeature.FeatureName] != resFeature.UniqueTimestamp)
                    {
                        Singleton<FeatureState>.Instance.LicenseFeatureState.Clear();
                        Singleton<ConnectionManager>.Instance.LicenseCacheManager.flushCache();
                    }
                }
                else
                {
                    Singleton<FeatureState>.Instance.LicenseFeatureState.Add(resFeature.FeatureName, resFeature.UniqueTimestamp);
                }
            }
            else
            {
                Singleton<ConnectionManager>.Instance.LicenseCacheManager.flushCache();
                Singleton<FeatureState>.Instance.LicenseFeatureState.Clear();
            }

        }
        /// <summary> 
        /// Decrements the license count of the feature that was granted to the service tag.
        /// </summary>
        /// <param name="productName">Product Name</param>
        /// <param name="version">Product Version</param>
        /// <param name="featureName">Feature Name</param>
        /// <param name="serviceTag">Service tag of the enterprise console</param>
        /// <param name="noOfLicenses">No of licenses required for the console</param>
        ///<returns>Nunber of available licenses</returns>
        public static int RelinquishLicense(string productName, float version, string featureName, string serviceTag, int noOfLicenses)
        {
            int noOfAvailableLicenses = 0;
            try
            {
                // The feature timestamp and cached grant are dropped only after the server call
                // succeeds. Any failure is swallowed and 0 is returned.
                noOfAvailableLicenses = Singleton<LicenseService>.Instance.RelinquishLicense(productName, version, featureName, serviceTag, noOfLicenses);
                Singleton<FeatureState>.Instance.LicenseFeatureState.Remove(featureName);
                if (Singleton<ConnectionManager>.Instance.LicenseCacheManager != null)
                {
                    // The key ignores noOfLicenses, so this removes the grant for the tag whatever
                    // count was relinquished.
                    Singleton<ConnectionManager>.Instance.LicenseCacheManager.deleteCachedLicenseInFile(getLicPrimaryKey(productName, version, featureName, serviceTag, noOfLicenses));
                }
            }
            catch (Exception)
            {
            }
            return noOfAvailableLicenses;
        }

        
    }
}
