/*
 * Runs the licensing client and the helper once from the command line, printing each result to the
 * console. Licence setup comes first. A "licence" folder beside the executable is created and
 * passed, with the service URL, to Helper.SetConnectionInfo and to a LicenseConfiguration, and the
 * usage and test results are printed. The device is then queried for every profile in the profiles
 * table, and each returned instance prints the properties listed for its profile. The node licence
 * query has to come after that loop, because the service tag it sends is the first one read there,
 * and it stays null if none was read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OOBHelper;
using Torritix.Connections.LicensingClient;
using Torritix.Connections.LicensingClient.Proxy.Helper;
using Torritix.Connections.LicensingClient.Response;

namespace Example
{
    /// <summary>
    /// Does what a management script does with the helper.
    /// Usage: Example.exe LICENCE_SERVICE_URL DEVICE_ADDRESS TRAP_ADDRESSES USER PASSWORD
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The keys also serve as the profile list sent to the device. Each profile name that comes
        /// back is looked up here again by indexer, which throws KeyNotFoundException for a name
        /// missing from this table.
        /// </summary>
        private static readonly Dictionary<string, string[]> profiles = new Dictionary<string, string[]>
        {
            { "cimv2/DCIM_SystemView", new[] { "Model", "ServiceTag", "BIOSVersion" } },
            { "cimv2/DCIM_PowerSupplyView", new[] { "FQDD", "Model", "PrimaryStatus" } },
        };

        public static void Main(string[] args)
        {
            // Indexes 0 to 4 are read as they stand, so fewer than five arguments throw
            // IndexOutOfRangeException at the first missing one. For example, with four arguments
            // the licence steps still run and print before the failure at the Wsman setup.
            string serviceUrl = args[0];
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "licence") + Path.DirectorySeparatorChar;
            // CreateDirectory does nothing when the folder already exists, so repeated runs reuse
            // the same folder.
            Directory.CreateDirectory(folder);
            Helper.SetConnectionInfo(folder, serviceUrl, "OOBHelper", 1.0f);
            Console.WriteLine("Settings file URL: " + LicenseManager.GetConnectionUrl(folder));

            var configuration = new LicenseConfiguration();
            configuration.InitializeLicenseClient(folder);
            configuration.ConfigureLicenseWebServer(serviceUrl, "30");
            Console.WriteLine("Licence client initialized: " + configuration.IsLicenseClientInitialized());
            Console.WriteLine("Licence web server URL: " + configuration.GetLicenseWebServerURL());
            ILicenseUsageMetrics usage = configuration.GetLicenseUsageMetricsForFeature("OOBHelper", "1.0", "Monitoring");
            Console.WriteLine("Usage metrics: response " + usage.getResponseCode() + ", error " + usage.getErrorCode() + ", in use " + usage.getNumOfInUseLicensesForFeature() + " of " + usage.getTotalNodeLicensesForFeature() + ", health " + usage.getLicenseHealth());
            LicenseStatistics test = LicenseManager.TestLicense();
            Console.WriteLine("TestLicense: " + test.ResponseCode + ", " + test.ErrorType);

            var wsman = new Wsman { IpAddress = args[1], Port = 443, UserName = args[3], Password = args[4], Encoding = "UTF-8", SkipCACheck = true, SkipCNCheck = true };
            // Copying the keys makes the requested profiles exactly the set that the printing loop
            // has property lists for.
            wsman.ProfileNameArrayObj = new List<string>(profiles.Keys).ToArray();
            Scripting.DictionaryClass dictionary = wsman.GetProfileDictionary();
            // Keys() and Items() of a Scripting dictionary return arrays in the same order, so
            // names[i] is the profile whose instances are in values[i].
            var names = (object[])dictionary.Keys();
            var values = (object[])dictionary.Items();
            string serviceTag = null;
            for (int i = 0; i < names.Length; i++)
            {
                foreach (IData data in (DataEnumerator)values[i])
                {
                    var properties = new List<string>();
                    foreach (string property in profiles[(string)names[i]])
                    {
                        properties.Add(property + "=" + data.getProfileAttributeValue(property));
                    }
                    Console.WriteLine(names[i] + ": " + string.Join(", ", properties));
                    // The ?? operator keeps the first non-null ServiceTag read; later instances,
                    // power supply ones included, never overwrite it.
                    serviceTag = serviceTag ?? data.getProfileAttributeValue("ServiceTag");
                }
            }
            wsman.ClearProfileDictionary();

            // serviceTag is null here if no instance of any profile returned a ServiceTag.
            ILicenseUsageMetrics node = wsman.GetNodeLicenseStatus("OOBHelper", "1.0", "Monitoring", serviceTag);
            Console.WriteLine("Node licence for " + serviceTag + ": allotted " + node.hasNodeLicenseAllotted() + ", response " + node.getResponseCode() + ", error " + node.getErrorCode());
            Console.WriteLine("Trap destination " + args[2] + ": " + wsman.ConfigureTrapDestination(args[2], ""));
            Console.WriteLine("Helper: " + wsman.GetHelperUtilityName());
        }
    }
}
