using System;
using System.IO;
using System.Linq;
using System.Xml;
using OOBHelper;
using Scripting;
using WSManAutomation;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class WsmanTests
    {
        private const string Strings = "cimv2/DCIM_iDRACCardString";
        private const string States = "cimv2/DCIM_iDRACCardEnumeration";

        /// <summary>A device of its own for each test: a copy of the sample, changed by the given edit.</summary>
        private static Wsman Device(Action<XmlDocument> edit = null)
        {
            var device = new XmlDocument();
            device.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleDevice.xml"));
            if (edit != null)
            {
                edit(device);
            }
            string file = ServiceFixture.NewFolder() + "device.xml";
            device.Save(file);
            Environment.SetEnvironmentVariable("WSMAN_DEVICE_FILE", file);
            return new Wsman { IpAddress = "127.0.0.1", Port = 443, UserName = "root", Password = "secret", Encoding = "UTF-8", SkipCACheck = true, SkipCNCheck = true };
        }

        private static IData[] Instances(Wsman wsman, string profile)
        {
            wsman.ProfileNameArrayObj = new[] { profile };
            var values = (object[])wsman.GetProfileDictionary().Items();
            // With one profile in the array, the first item is its enumerator, whose instances
            // come in device file order.
            return ((DataEnumerator)values[0]).Cast<IData>().ToArray();
        }

        private static string Slot(Wsman wsman, string profile, int slot)
        {
            // The slot is a zero-based position among the profile's instances in file order; the
            // trap tests expect the first destination at index 1.
            return Instances(wsman, profile)[slot].getProfileAttributeValue("CurrentValue");
        }

        private static void Free(XmlDocument device, Func<XmlElement, bool> which, string property, string value)
        {
            // Sets the property on every string attribute the predicate accepts; with e => true
            // and a filled CurrentValue, no free slot is left.
            foreach (XmlElement slot in device.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "DCIM_iDRACCardString" && which(e)))
            {
                slot[property].InnerText = value;
            }
        }

        [Fact]
        public void ProfileDictionaryHoldsEachProfilesInstances()
        {
            Wsman wsman = Device();
            wsman.ProfileNameArrayObj = new[] { "cimv2/DCIM_SystemView", "cimv2/DCIM_PowerSupplyView" };
            DictionaryClass profiles = wsman.GetProfileDictionary();

            // Keys come back in the order the profiles were given, because the dictionary keeps
            // insertion order.
            Assert.Equal(new object[] { "cimv2/DCIM_SystemView", "cimv2/DCIM_PowerSupplyView" }, (object[])profiles.Keys());
            var values = (object[])profiles.Items();
            IData system = ((DataEnumerator)values[0]).Cast<IData>().Single();
            Assert.Equal("SAMPLE1", system.getProfileAttributeValue("ServiceTag"));
            // An attribute the instance lacks is expected to read as "NA", not null.
            Assert.Equal("NA", system.getProfileAttributeValue("Missing"));
            Assert.Equal(2, ((DataEnumerator)values[1]).Cast<IData>().Count());

            wsman.ClearProfileDictionary();
            // ClearProfileDictionary is expected to empty the same dictionary object that was
            // returned earlier.
            Assert.Equal(0, profiles.Count);
        }

        [Fact]
        public void UnknownProfileIsLogged()
        {
            Wsman wsman = Device();
            wsman.ProfileNameArrayObj = new[] { "cimv2/DCIM_NoSuchView" };
            int logs = ServiceFixture.Logs().Length;
            Assert.Null(wsman.GetProfileDictionary());
            Assert.Equal(logs + 1, ServiceFixture.Logs().Length);
        }

        [Fact]
        public void TrapDestinationTakesTheFirstFreeSlotOnce()
        {
            Wsman wsman = Device();
            // The list is comma-separated; only the first address is written and enabled, slot 2
            // stays empty, and a repeat call finds it already configured.
            Assert.Equal("UpdatedSuccess", wsman.ConfigureTrapDestination("10.1.2.3,2001:db8::7", ""));
            Assert.Equal("10.1.2.3", Slot(wsman, Strings, 1));
            Assert.Equal("Enabled", Slot(wsman, States, 1));
            Assert.Equal("", Slot(wsman, Strings, 2));
            Assert.Equal("AlreadyConfigured", wsman.ConfigureTrapDestination("10.1.2.3,2001:db8::7", ""));
        }

        [Fact]
        public void TrapDestinationPrefersTheFqdn()
        {
            Wsman wsman = Device();
            // When an FQDN is given, it is written instead of the address.
            Assert.Equal("UpdatedSuccess", wsman.ConfigureTrapDestination("10.1.2.3", "ms.example.test"));
            Assert.Equal("ms.example.test", Slot(wsman, Strings, 1));
        }

        [Fact]
        public void TrapDestinationSkipsLocalAddressesAndTellsIPv6ByAColon()
        {
            Wsman wsman = Device();
            // Link-local 169.254 and fe80 addresses and loopback are skipped, and the first usable
            // one, an IPv6 address, is written as it is.
            Assert.Equal("UpdatedSuccess", wsman.ConfigureTrapDestination("169.254.1.1,127.0.0.1,fe80::1,2001:db8::7", ""));
            Assert.Equal("2001:db8::7", Slot(wsman, Strings, 1));
        }

        [Fact]
        public void TrapDestinationIsRefusedWithoutAWritableFreeSlot()
        {
            Wsman full = Device(d => Free(d, e => true, "CurrentValue", "192.0.2.99"));
            Assert.Equal("NoFreeSlotAvailable", full.ConfigureTrapDestination("10.1.2.3", ""));

            // Marking TrapDestination.2 read-only is expected to make the call report
            // FieldIsReadOnly, with nothing written at slot 1.
            Wsman readOnly = Device(d => Free(d, e => e["GroupID"].InnerText == "TrapDestination.2", "IsReadOnly", "true"));
            Assert.Equal("FieldIsReadOnly", readOnly.ConfigureTrapDestination("10.1.2.3", ""));
            Assert.Equal("", Slot(readOnly, Strings, 1));
        }

        [Fact]
        public void TrapConfigurationWorksOnASessionOfItsOwn()
        {
            Wsman wsman = Device();
            var session = (IWSManSession)new WSManClass().CreateSession("https://127.0.0.1:443", 0, null);
            var trap = new TrapConfiguration();
            Assert.Equal("UpdatedSuccess", trap.ConfigureTrapDestination(session, "10.1.2.3", ""));
            Assert.Equal("10.1.2.3", Slot(wsman, Strings, 1));
            // A second call on the same session is expected to take the next free slot.
            Assert.Equal("UpdatedSuccess", trap.ConfigureTrapDestination(session, "2001:db8::7", ""));
            Assert.Equal("2001:db8::7", Slot(wsman, Strings, 2));
        }

        [Theory]
        [InlineData("Destination")]
        [InlineData("DestIPv4Addr")]
        public void TrapDestinationWorksWithFewerThanEightSlots(string attribute)
        {
            Wsman wsman = Device(d =>
            {
                // Renames every TrapDestination.N attribute to the given name and then drops the
                // eighth string slot, leaving seven.
                Free(d, e => e["GroupID"].InnerText.StartsWith("TrapDestination."), "AttributeName", attribute);
                d.DocumentElement.RemoveChild(d.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == "DCIM_iDRACCardString" && e["GroupID"].InnerText == "TrapDestination.8"));
            });
            Assert.Equal("UpdatedSuccess", wsman.ConfigureTrapDestination("10.1.2.3", ""));
            Assert.Equal("10.1.2.3", Slot(wsman, Strings, 1));
        }

        [Fact]
        public void TrapDestinationJobEndedWithErrorsIsAFailure()
        {
            // With one job on the device, the next job it starts is JID_2: that one is recorded as ended with errors.
            Wsman wsman = Device(d => d.DocumentElement.InnerXml += "<DCIM_LifecycleJob><InstanceID>JID_2</InstanceID><JobStatus>Completed with Errors</JobStatus><PercentComplete>100</PercentComplete></DCIM_LifecycleJob>");
            Assert.Equal("UpdateFailure", wsman.ConfigureTrapDestination("10.1.2.3", ""));
        }

        [Fact]
        public void HelperNamesItsOwnAssembly()
        {
            var wsman = new Wsman();
            // The helper is expected to report the full name and the major and minor version of
            // the assembly that defines Wsman.
            Assert.Equal(typeof(Wsman).Assembly.FullName, wsman.GetHelperUtilityName());
            Assert.Equal(typeof(Wsman).Assembly.GetName().Version.Major, wsman.GetDllMajorVersion());
            Assert.Equal(typeof(Wsman).Assembly.GetName().Version.Minor, wsman.GetDllMinorVersion());
        }
    }
}
