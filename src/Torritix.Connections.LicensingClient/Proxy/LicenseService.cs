/*
 * Turns each licence operation into a synchronous SOAP call. Every public method packs its
 * arguments, in declared order, into an object array for the inherited Invoke, names the operation
 * by the same string, and casts element 0 of the returned array to its result type. The
 * SoapDocumentMethod attribute on each method sets the SOAPAction and asks for document/literal
 * wrapped messages. Each request body is therefore one element named after the operation, with one
 * child per parameter.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Torritix.Connections.LicensingClient.Util;

namespace Torritix.Connections.LicensingClient.Proxy
{
    /// <summary>
    /// SOAP 1.1 proxy of the licence web service (Web/LicenseService.asmx). ConnectionManager.Connect
    /// hands it the address; calls made before that fail for want of one.
    /// </summary>
    [WebServiceBinding(Name = "LicenseServiceSoap", Namespace = "http://tempuri.org/")]
    public class LicenseService : LicenseSoapClient
    {
        /// <summary>
        /// The address in the connection already ends with the asmx file name.
        /// </summary>
        public void SetConnection(ConnectionBase connection)
        {
            SetConnection(connection, string.Empty);
        }

        [SoapDocumentMethod("http://tempuri.org/TestLicense", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string TestLicense()
        {
            // An empty parameter array matches the operation's empty wrapper element; the result
            // string is element 0.
            return (string)Invoke("TestLicense", new object[0])[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetLicense", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LicenseResponse GetLicense(string productName, float version, string featureName, string serviceTag, int noOfLicenses)
        {
            // The values must stay in the method's parameter order. Wrapped literal serialization
            // pairs the array entries with the method's parameters by position and names each
            // child element after its parameter.
            return (LicenseResponse)Invoke("GetLicense", new object[] { productName, version, featureName, serviceTag, noOfLicenses })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ImportLicense", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ImportLicense(byte[] xmlData, UserContext uc)
        {
            // The (bool) cast unboxes, so a null element 0 throws NullReferenceException instead
            // of giving false.
            return (bool)Invoke("ImportLicense", new object[] { xmlData, uc })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ExportLicense", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void ExportLicense(string[] entitlementIDs, UserContext uc)
        {
            // Nothing is read from the returned array, since this operation declares no result.
            Invoke("ExportLicense", new object[] { entitlementIDs, uc });
        }

        [SoapDocumentMethod("http://tempuri.org/ViewLicenseStatistics", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LicenseUsageStatistics[] ViewLicenseStatistics(string productName, float version, string featureName)
        {
            return (LicenseUsageStatistics[])Invoke("ViewLicenseStatistics", new object[] { productName, version, featureName })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/RelinquishLicense", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int RelinquishLicense(string productName, float version, string featureName, string serviceTag, int noOfLicenses)
        {
            // Also an unboxing cast: element 0 must be a boxed int, and null throws
            // NullReferenceException.
            return (int)Invoke("RelinquishLicense", new object[] { productName, version, featureName, serviceTag, noOfLicenses })[0];
        }
    }
}
