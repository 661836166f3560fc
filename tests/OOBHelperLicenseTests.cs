using OOBHelper;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class OOBHelperLicenseTests
    {
        private readonly ServiceFixture service;

        public OOBHelperLicenseTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void LicenseConfigurationSetsUpAndQueriesTheClient()
        {
            var configuration = new LicenseConfiguration();
            configuration.InitializeLicenseClient(service.LicenseFolder);
            // The timeout is passed as text and the wrapper is expected to turn it into the
            // client's setting.
            configuration.ConfigureLicenseWebServer(service.Url, "30");
            Assert.True(configuration.IsLicenseClientInitialized());
            Assert.Equal(service.Url + "Web/LicenseService.asmx", configuration.GetLicenseWebServerURL());

            int logs = ServiceFixture.Logs().Length;
            // For the product, version and feature that LicenseManager answers with Failure,
            // LicenseDataNotFound and RED, the wrapper's codes are expected to be 1, 1 and 2, and
            // one more log file must appear.
            ILicenseUsageMetrics metrics = configuration.GetLicenseUsageMetricsForFeature("Refused", "2.0", "Monitoring");
            Assert.Equal(1, metrics.getResponseCode());
            Assert.Equal(1, metrics.getErrorCode());
            Assert.Equal(2, metrics.getLicenseHealth());
            Assert.Equal(logs + 1, ServiceFixture.Logs().Length);
        }

        [Fact]
        public void NodeLicenseIsNotAllotted()
        {
            // A node licence request for TAG-2 on the refused product is expected to report
            // nothing allotted and response code 2.
            ILicenseUsageMetrics metrics = new Wsman().GetNodeLicenseStatus("Refused", "2.0", "Monitoring", "TAG-2");
            Assert.False(metrics.hasNodeLicenseAllotted());
            Assert.Equal(2, metrics.getResponseCode());
        }

        [Fact]
        public void WithoutTheBypassValueTheRealDataSourceIsUsed()
        {
            // No bypass value is set in this environment, so the real data source is expected.
            Assert.IsType<LicenseDataSource>(DataSourceManager.GetDataSource());
        }
    }
}
