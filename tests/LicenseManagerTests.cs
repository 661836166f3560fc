using System;
using System.Collections.Generic;
using Torritix.Connections.LicensingClient;
using Torritix.Connections.LicensingClient.Proxy;
using Torritix.Connections.LicensingClient.Proxy.Helper;
using Torritix.Connections.LicensingClient.Response;
using Torritix.Connections.LicensingClient.Util;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class LicenseManagerTests
    {
        private readonly ServiceFixture service;

        public LicenseManagerTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>Runs in a new application domain: a caller that has not configured a connection yet.</summary>
        private static void ReadSettingsBeforeConfigure()
        {
            // In the child domain the client's statics are fresh; results go back to the parent
            // through domain data because this static callback returns nothing.
            AppDomain domain = AppDomain.CurrentDomain;
            string folder = (string)domain.GetData("folder");
            domain.SetData("initializedBefore", LicenseManager.IsInitialized());
            // With no settings file in the new folder, an empty string is expected.
            domain.SetData("empty", LicenseManager.GetConnectionUrl(folder));
            // Writes connection settings into the folder; port 1 is only read back, never
            // contacted.
            Helper.SetConnectionInfo(folder, "http://127.0.0.1:1/", "Product", 1.5f);
            domain.SetData("url", LicenseManager.GetConnectionUrl(folder));
            LicenseManager.Initialize(folder);
            domain.SetData("initializedAfter", LicenseManager.IsInitialized());
        }

        [Fact]
        public void SettingsFileGivesTheUrlUntilAConnectionIsConfigured()
        {
            // Reuses the current setup information so the child domain loads the same assemblies
            // from the same base folder.
            AppDomain domain = AppDomain.CreateDomain("caller", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("folder", ServiceFixture.NewFolder());
            // A static method is passed so the callback needs no target object marshalled into the
            // other domain.
            domain.DoCallBack(ReadSettingsBeforeConfigure);
            Assert.False((bool)domain.GetData("initializedBefore"));
            Assert.Equal("", domain.GetData("empty"));
            Assert.Equal("http://127.0.0.1:1/", domain.GetData("url"));
            Assert.True((bool)domain.GetData("initializedAfter"));
            AppDomain.Unload(domain);

            // Back in the configured domain, the configured service URL with the web service path
            // appended wins even for a folder with no settings.
            Assert.Equal(service.Url + "Web/LicenseService.asmx", LicenseManager.GetConnectionUrl(ServiceFixture.NewFolder()));
        }

        [Fact]
        public void TestLicenseReachesTheService()
        {
            LicenseStatistics stats = LicenseManager.TestLicense();
            Assert.Equal(ResponseCode.Success, stats.ResponseCode);
            Assert.Equal(ErrorType.NoError, stats.ErrorType);

            // Points the proxy straight at the web service path to check it answers without going
            // through LicenseManager.
            var proxy = new LicenseService();
            proxy.SetConnection(new ConnectionBase(service.Url + "Web/LicenseService.asmx"));
            Assert.NotEmpty(proxy.TestLicense());
        }

        [Fact]
        public void GetLicenseIsRefused()
        {
            LicenseStatistics stats = LicenseManager.GetLicense("Refused", 2.0f, "Monitoring", "TAG-1", 3);
            Assert.Equal(ResponseCode.NotAllowed, stats.ResponseCode);
            Assert.Equal(ErrorType.NoSufficientLicenses, stats.ErrorType);
            Assert.Equal(new[] { "TAG-1" }, stats.devicesNotAllocated);
            Assert.Equal(2, stats.LicensesAllocatedForFeature);
        }

        [Fact]
        public void ViewLicenseStatisticsFindsNoLicenceData()
        {
            LicenseStatistics stats = LicenseManager.ViewLicenseStatistics("Refused", 2.0f, "Monitoring");
            Assert.Equal(ResponseCode.Failure, stats.ResponseCode);
            Assert.Equal(ErrorType.LicenseDataNotFound, stats.ErrorType);
            Assert.Equal(LicenseHealth.RED, stats.LicenseHealth);
        }

        [Fact]
        public void ImportExportAndRelinquishAreRefused()
        {
            var uc = new UserContext { UserName = "admin" };
            // Import, export and relinquish are each refused, showing up as false, an empty string
            // and zero.
            Assert.False(LicenseManager.ImportLicense(new byte[] { 1, 2, 3 }, uc));
            Assert.Equal("", LicenseManager.ExportLicense(new List<string> { "E-1" }, uc));
            Assert.Equal(0, LicenseManager.RelinquishLicense("Refused", 2.0f, "Monitoring", "TAG-1", 1));
        }

        [Fact]
        public void GetLicenseWithNothingListeningFails()
        {
            try
            {
                // FreePort gives a port that was just released, so nothing answers there; the
                // timeout of 5 keeps the failing call short.
                LicenseManager.Configure("http://127.0.0.1:" + ServiceFixture.FreePort() + "/", 5, null);
                LicenseStatistics stats = LicenseManager.GetLicense("Refused", 2.0f, "Monitoring", "TAG-1", 1);
                Assert.Equal(ResponseCode.Failure, stats.ResponseCode);
                Assert.NotNull(stats.LicensingException);
                // The failure is expected to carry a licensing exception that wraps the original
                // error.
                Assert.NotNull(stats.LicensingException.OriginalException);
            }
            finally
            {
                // Restores the fixture's URL and timeout even if an assertion fails, because the
                // connection is shared with every later test.
                LicenseManager.Configure(service.Url, 30, null);
            }
        }

        [Fact]
        public void ErrorTypesMapByExactName()
        {
            Assert.Equal(ErrorType.DatabaseException, Helper.GetErrorType("DatabaseException"));
            Assert.Equal(ErrorType.NoSufficientLicenses, Helper.GetErrorType("NoSufficientLicenses"));
            // Mapping is by exact, case-sensitive name: a lower-case name or a SOAP fault code
            // falls back to Other.
            Assert.Equal(ErrorType.Other, Helper.GetErrorType("databaseexception"));
            Assert.Equal(ErrorType.Other, Helper.GetErrorType("soap:Server"));
        }
    }
}
