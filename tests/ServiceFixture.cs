using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Torritix.Connections.LicensingClient;
using Torritix.Connections.LicensingClient.Caching;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The licence client keeps its connection and cache for the life of the process, so every test
    /// shares one licence service stand-in, one licence folder and one SystemRoot.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// One folder per run, named by a fresh GUID; every NewFolder goes beneath it so Dispose
        /// can remove them all with a single recursive delete.
        /// </summary>
        private static readonly string run = Path.Combine(Path.GetTempPath(), "oobhelper-tests-" + Guid.NewGuid().ToString("N"));
        private readonly LicenseServer.LicenseServer server;

        public ServiceFixture()
        {
            Root = NewFolder();
            // Set before the client is touched, so anything it logs goes under this folder, where
            // Logs looks.
            Environment.SetEnvironmentVariable("SystemRoot", Root);
            LicenseFolder = NewFolder();
            Url = "http://127.0.0.1:" + FreePort() + "/";
            server = new LicenseServer.LicenseServer(new Uri(Url).Port);
            server.Start();
            // Set before Initialize and Configure, so the value is already in place when the
            // client builds its cache.
            CachingConstants.pollIntervalSeconds = 1;
            LicenseManager.Initialize(LicenseFolder);
            LicenseManager.Configure(Url, 30, null);
        }

        public static string Root { get; private set; }
        public string LicenseFolder { get; private set; }
        public string Url { get; private set; }

        public static string NewFolder()
        {
            // Ends with a separator because callers append file names directly, as in folder +
            // "LicenseCache.lic".
            string folder = Path.Combine(run, Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped at once
            // so the caller can bind that port or use it as a port nothing listens on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string[] Logs()
        {
            string folder = Root + "/Temp/WelvoZa_Logs";
            // A missing log folder counts as zero files, so a before-and-after count works even
            // for the first test that logs.
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(run, true);
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
