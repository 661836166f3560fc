/*
 * Picks the licensing backend. It returns the simulated source when its ConnectToDataSource
 * reports the registry bypass switch as on, and the real licensing client otherwise.
 */
namespace OOBHelper
{
    public class DataSourceManager
    {
        public static ILicenseDataSource GetDataSource()
        {
            ILicenseDataSource dataSource = new SimulatedLicenseDataSource();

            if (!dataSource.ConnectToDataSource())
            {
                dataSource = new LicenseDataSource();
            }
            return dataSource;
        }
    }
}
