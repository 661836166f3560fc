using System;
using System.Net;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using Torritix.Connections.LicensingClient.Caching;

namespace Torritix.Connections.LicensingClient.Util
{
    /// <summary>
    /// Holds the service address, credentials and socket options that LicenseSoapClient copies onto
    /// each proxy. Timeout starts at the proxy's own default of 100 seconds until a caller sets it.
    /// </summary>
    public class ConnectionBase
    {
        private readonly Uri _address;
        private readonly ICredentials _credentials;
        private bool _unsafeAuthenticatedConnectionSharing;
        private int _timeout = 100000;

        #region Constructors
        /// <summary>
        /// A malformed address string throws from the Uri constructor before any credentials are
        /// stored.
        /// </summary>
        public ConnectionBase(string address)
            : this(new Uri(address), CredentialCache.DefaultCredentials)
        {
        }

        public ConnectionBase(Uri address)
            : this(address, CredentialCache.DefaultCredentials)
        {
        }

        public ConnectionBase(string address, ICredentials credentials)
            : this(new Uri(address), credentials)
        {
        }

        /// <summary>
        /// Address and credentials are fixed here and are read-only afterwards. Only the sharing
        /// flag and Timeout can change later.
        /// </summary>
        public ConnectionBase(Uri address, ICredentials credentials)
        {
            _address = address;
            _credentials = credentials;
        }
        #endregion

        #region Properties
        /// <summary>
        ///     Flag used to enable connection sharing when using implicit Windows
        ///     authentication with the Negotiate authentication protocol.  Only set this
        ///     flag if you understand the consequences.  For more information, see
        ///     https://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.unsafeauthenticatedconnectionsharing.aspx
        /// </summary>
        public bool UnsafeAuthenticatedConnectionSharing
        {
            get { return _unsafeAuthenticatedConnectionSharing; }
            set { _unsafeAuthenticatedConnectionSharing = value; }
        }

        public ICredentials Credentials
        {
            get { return _credentials; }
        }

        public Uri Address
        {
            get { return _address; }
        }

        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }
        #endregion
    }



    public static class LicenseKeyUtil
    {
      
        /// <summary>
        /// Splits a license key on the caching delimiter, which is treated as a regular expression.
        /// A key with no delimiter comes back as a one-element array, and a null key throws.
        /// </summary>
        public static string[] getLicenseFieldsfromKey(string lic2Parse)
        {
            return Regex.Split(lic2Parse, CachingConstants.licenseFieldDelim);
           
        }
                                                
    }


}
