using System;
using System.Linq;

namespace Torritix.Connections.LicensingClient.Proxy.Helper
{
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml.Schema;

    using Torritix.Connections.LicensingClient.Proxy;
    using Torritix.Connections.LicensingClient.Caching;
    /// <summary>
    /// Helper for license api to transform service call responses
    /// </summary>
    
    public static class Helper
    {
        /// <summary>
        /// Extracts Error type from the response
        /// </summary>
        /// <param name="error">Error string in response message</param>
        /// <returns>Returns Error Type enum</returns>
        public static ErrorType GetErrorType(string error)
        {
            ErrorType errorType;
            // Matching is exact and case-sensitive against the enum names. Anything unmatched
            // becomes Other.
            if (error.ToString().Equals(ErrorType.AccessDenied.ToString()))
            {
                errorType = ErrorType.AccessDenied;
            }
            else if (error.ToString().Equals(ErrorType.ConnectionFailed.ToString()))
            {
                errorType = ErrorType.ConnectionFailed;
            }
            else if (error.ToString().Equals(ErrorType.CredentialsNotSet.ToString()))
            {
                errorType = ErrorType.CredentialsNotSet;
            }
            else if (error.ToString().Equals(ErrorType.DatabaseException.ToString()))
            {
                errorType = ErrorType.DatabaseException;
            }
            else if (error.ToString().Equals(ErrorType.LicenseDataNotFound.ToString()))
            {
                errorType = ErrorType.LicenseDataNotFound;
            }
            else if (error.ToString().Equals(ErrorType.NotEnoughPriviliges.ToString()))
            {
                errorType = ErrorType.NotEnoughPriviliges;
            }
            else if(error.ToString().Equals(ErrorType.NoSufficientLicenses.ToString()))
            {
                errorType = ErrorType.NoSufficientLicenses;
            }
            else if (error.ToString().Equals(ErrorType.TransactionFailureException.ToString()))
            {
                errorType = ErrorType.TransactionFailureException;
            }
            else
            {
                errorType = ErrorType.Other;
            }
            return errorType;
        }

        /// <summary>
        /// Gets the feature from array of feature name string depending on the feature name
        /// </summary>
        /// <param name="features">Array of features</param>
        /// <param name="featureName">Feature name</param>
        /// <returns>Returns Ferature object corresponding to the feature name</returns>
        public static Feature GetFeatureFromStatistics(Feature[] features, String featureName)
        {
            // Matches names ignoring case and returns a copy of the first match. A null features
            // array or featureName throws.
            foreach (Feature f in features)
            {
                if (featureName.ToLower().Equals(f.FeatureName.ToLower()))
                {
                    // Returns a copy, so changes by the caller do not affect the response array.
                    Feature tmpFeat = new Feature();
                    tmpFeat.FeatureName = f.FeatureName;
                    tmpFeat.IsEnabled = f.IsEnabled;
                    tmpFeat.consumedCount = f.consumedCount;
                    tmpFeat.UniqueTimestamp = f.UniqueTimestamp;
                    return tmpFeat;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets up connection url in a file such that it can be applied to License Manger as default 
        /// This is also means when you want to switch between different endpoints
        /// </summary>
        /// <param name="xmlFilePath">File path where ConnectionSettings.xml has to be placed</param>
        /// <param name="url">License web service Url</param>
        /// <param name="product">product name</param>
        /// <param name="version">product version</param>
        public static void SetConnectionInfo(string xmlFilePath, string url,string product, float version)
        {
            if (xmlFilePath == null)
            {
                return;
            }
            // The file name is fixed. xmlFilePath is a directory.
            string filePath = Path.Combine(xmlFilePath, "ConnectionSettings.xml");

            if (File.Exists(filePath))
            {
                // The old file is deleted before the write, so a failed write leaves no settings
                // file.
                File.Delete(filePath);
            }
            //write the file with constructs
            using (XmlWriter w = XmlWriter.Create(filePath))
            {
                w.WriteStartElement("ConnectionSettings");
                w.WriteElementString("URL", url); //will be the license service URL
                w.WriteElementString("Product", product);
                // XmlConvert writes the version independently of the culture, so reading it back
                // does not depend on the locale.
                w.WriteElementString("Version", XmlConvert.ToString(version));
                w.WriteEndElement();
                w.Flush();
            }
        }

        /// <summary>
        /// Gets the connection info from the XML file path
        /// </summary>
        /// <param name="xmlFilePath">XML file path</param>
        /// <returns>Returns Connection URL</returns>
        public static string GetConnectionURL(string xmlFilePath)
        {
            string connectionURL = "";
            if (xmlFilePath == null)
            {
                return "";
            }
            string filePath = Path.Combine(xmlFilePath, "ConnectionSettings.xml");

            if (File.Exists(filePath))
            {
                XmlReaderSettings xs = new XmlReaderSettings();
                // Schema validation is requested, but no schemas are added to the settings.
                xs.ValidationType = System.Xml.ValidationType.Schema;
                using (XmlReader xr = XmlReader.Create(filePath, xs))
                {
                    while (xr.Read())
                    {
                        if (xr.IsStartElement() && !xr.IsEmptyElement)
                        {
                            if (xr.Name.Equals("URL"))
                            {
                                // Moves to the text node of URL. When there are several URL
                                // elements, the last one wins.
                                xr.Read();
                                connectionURL = xr.Value;
                            }
                        }
                    }
                }
            }
            return connectionURL;
        }

        /// <summary>
        /// Converts XML response from server to Client Cached Object
        /// </summary>
        /// <param name="res">Response object from the server</param>
        /// <returns>Client side license cached object</returns>
        public static LicenseCachedObject getClientResponse(LicenseResponse res)
        {
            LicenseCachedObject lCachedObject = new LicenseCachedObject();
            // Only the expiry date is carried into the cache entry. The caller sets the count
            // afterwards.
            lCachedObject.expiryDate = res.ExpiryDate;
            return lCachedObject;
        }
        
    }
}
