using System;
using System.Linq;
using System.Net;

namespace Torritix.Connections.LicensingClient.Proxy
{
    using System.Threading; 
    using Torritix.Connections.LicensingClient.Util;
    using Torritix.Connections.LicensingClient.Caching;

    /// <summary>
    ///  Manages gateway connection
    /// </summary>
    public class ConnectionManager : Singleton<ConnectionManager>
    {
    // Fields
        private ConnectionBase _baseConnection;
        /// <summary>
        /// Holds the full service URI, including the asmx file name, once Connect has run.
        /// </summary>
        private Uri _baseUrl;
        private int _timeout;
        private ICredentials _serverCredential;
        private String _filePath;
        private bool byPassCache;
        private LicenseCacheManager licMgr;

    // Constructors
        public ConnectionManager()
        {
        }

        public ConnectionManager(string url)
        {
        }
    
    // Properties
        public static String FilePath
        {
            // The static properties all go through Instance, so every ConnectionManager shares one
            // set of settings.
            get { return Instance._filePath; }
            set
            {
                Instance._filePath = value;
            }
        }

        public static string BaseUrl
        {
            get {
                if (Instance._baseUrl != null)
                {
                    return Instance._baseUrl.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        public static int WebServiceTimeout
        {
            get
            {
                return Instance._timeout;
            }
            private set
            {
                Instance._timeout = value;
            }
        }

        public static ICredentials ServerCredential
        {
            get { return Instance._serverCredential; }
            set
            {
                Instance._serverCredential = value;
            }
        }

        /// <summary>
        /// These instance properties also read and write the singleton, not this object.
        /// </summary>
        public bool isByPassCache
        {
            get { return Instance.byPassCache; }
            set
            {
                Instance.byPassCache = value;
            }
        }

        public LicenseCacheManager LicenseCacheManager
        {
            get { return Instance.licMgr; }
            set
            {
                Instance.licMgr = value;
            }
        }

        public ConnectionBase BaseConnection { get { return _baseConnection; } }

        // Methods
        public void ConnectServer()
        {
        }

        /// <summary>
        /// Creates and opens connection with default timeout and credentials
        /// </summary>
        /// <param name="baseUrl">base url string - like http://localhost/Myweb</param>
        public void Connect(string baseUrl)
        {
            _baseUrl = new Uri(baseUrl);
            ICredentials credentials = CredentialCache.DefaultNetworkCredentials;

            if (credentials == null) 
            {
                credentials = CredentialCache.DefaultCredentials;
            }
            byPassCache = false;
            Connect(_baseUrl, Constants.TimeOut, credentials);
        }

        /// <summary>
        /// Creates and opens connection with specified timeout and credentials
        /// </summary>
        /// <param name="baseUrl">base url string - like http://localhost/MyServerAndWebapp/</param>
        /// <param name="timeout">connection timeout</param>
        /// <param name="cred">credentials for the server if needed.</param>
        /// <param name="byPassCache">flag to get license tokens always from server thus throwing cache into bypass mode</param>
        public void Connect(string baseUrl, int timeout, ICredentials cred, bool byPassCache)
        {
            // Appends the asmx path directly, so baseUrl must end with a slash or the path
            // segments run together.
            baseUrl = baseUrl + "Web/LicenseService.asmx";
            _baseUrl = new Uri(baseUrl);

            if (cred == null) 
            {
                cred = CredentialCache.DefaultNetworkCredentials;
            }
            // A zero timeout becomes 30000. This value is multiplied by 1000 later, the same as
            // any value passed in.
            if (timeout == 0) { 
                timeout = Constants.TimeOut;
            }
            this.byPassCache = byPassCache;
            // The two-argument overload goes through the same locked Connect, so all settings
            // change together.
            Connect(_baseUrl,timeout,cred);
        }

        /// <summary>
        /// Creates and opens connection with default timeout and credentials
        /// </summary>
        /// <param name="baseUrl">base url string - like http://localhost/MyServerAndWebapp/Webb/Service.asmx</param>
        public void Connect(Uri baseUrl)
        {
            ICredentials credentials = CredentialCache.DefaultNetworkCredentials;

            if (credentials == null)
            {
                credentials = CredentialCache.DefaultNetworkCredentials;
            }
            byPassCache = false;
            // DefaultCredentials is always passed here. The credentials local has no effect on the
            // call.
            Connect(baseUrl, Constants.TimeOut, CredentialCache.DefaultCredentials);
        }

        /// <summary>
        /// Creates and opens connection with specified timeout and credentials
        /// </summary>
        /// <param name="baseUrl">base url string - like http://localhost/MyServerAndWebapp/Webb/Service.asmx</param>
        /// <param name="timeout">connection timeout</param>
        /// <param name="cred">credentials for the server if needed.</param>
        public void Connect(Uri baseUrl, int timeout, ICredentials cred)
        {
            // The lock keeps the URL, timeout, credentials and service connection consistent when
            // Connect runs concurrently.
            lock (this)
            {
                    try
                    {
                        if (baseUrl == null)
                        {
                            throw new ArgumentNullException("baseUrl");
                        }
                        _baseUrl = baseUrl;
                        // The timeout is taken as seconds and converted to milliseconds. For
                        // example, 30 becomes 30000, and the default 30000 becomes 30000000.
                        WebServiceTimeout = timeout*1000;
                        _serverCredential = cred;

                        _baseConnection = new ConnectionBase(baseUrl, ServerCredential);
                        _baseConnection.Timeout = WebServiceTimeout;
                        Singleton<LicenseService>.Instance.SetConnection(_baseConnection);
                    }
                    catch (Exception ex)
                    {
                        // Failures are only written to the console. The previous connection stays
                        // in LicenseService while _baseUrl may already point to the new address.
                        Console.WriteLine(string.Format("Could not open connection to: {0}", baseUrl), ex);
                    }
            }
        }
    }
}
