/*
 * Wraps the SOAP HTTP client proxy so that a subclass takes its URL, credentials, connection
 * sharing and timeout from one ConnectionBase, either at construction or later through
 * SetConnection. Invoke forwards each call to the base proxy and rethrows SOAP faults.
 */
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Torritix.Connections.LicensingClient.Util
{
    public class LicenseSoapClient : SoapHttpClientProtocol
    {
        /// <summary>
        /// Leaves the proxy without an address until SetConnection gives it one.
        /// </summary>
        protected LicenseSoapClient()
        {
        }

        protected LicenseSoapClient(ConnectionBase connection, string webService)
        {
            SetConnection(connection, webService);
        }

        protected void SetConnection(ConnectionBase connection, string webService)
        {
            // The base address and the service path are joined as plain strings, so a base path
            // that lacks its final slash runs straight into the service path.
            Url = connection.Address + webService;
            Credentials = connection.Credentials;
            UnsafeAuthenticatedConnectionSharing = connection.UnsafeAuthenticatedConnectionSharing;
            Timeout = connection.Timeout;
        }

        protected object[] Invoke(string methodName, object[] parameters)
        {
            try
            {
                return base.Invoke(methodName, parameters);
            }
            catch (SoapException e)
            {
                throw e;
            }
        }
    }
}
