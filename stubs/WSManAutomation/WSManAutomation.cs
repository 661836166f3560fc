// Stand-in for the Windows WS-Management automation library (COM, WSManAutomation), which has no
// package and no COM here. The device behind a session is not rebuilt: it is the list of instances
// in an XML file, named by the WSMAN_DEVICE_FILE environment variable (default: SampleDevice.xml
// in the program folder), each a child element of the root named by its class. What a session
// writes is kept for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace WSManAutomation
{
    public interface IWSManConnectionOptions
    {
        string UserName { get; set; }
        string Password { get; set; }
    }

    public interface IWSManEnumerator
    {
        bool AtEndOfStream { get; }
        string ReadItem();
    }

    public interface IWSManSession
    {
        object Enumerate(object resourceUri, string filter, string dialect, int flags);
        string Get(object resourceUri, int flags);
        string Invoke(string actionUri, object resourceUri, string parameters, int flags);
    }

    public class WSManClass
    {
        private static readonly Dictionary<string, XmlDocument> devices = new Dictionary<string, XmlDocument>();

        public object CreateConnectionOptions()
        {
            return new ConnectionOptions();
        }

        /// <summary>The connection string and credentials reach no machine: every session talks to the device file.</summary>
        public object CreateSession(string connection, int flags, object connectionOptions)
        {
            string file = Environment.GetEnvironmentVariable("WSMAN_DEVICE_FILE");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleDevice.xml");
            }
            lock (devices)
            {
                XmlDocument device;
                if (!devices.TryGetValue(file, out device))
                {
                    device = new XmlDocument();
                    device.Load(file);
                    devices.Add(file, device);
                }
                return new Session(device);
            }
        }

        public int SessionFlagUTF8() { return 0x1; }
        public int SessionFlagCredUsernamePassword() { return 0x1000; }
        public int SessionFlagSkipCACheck() { return 0x2000; }
        public int SessionFlagSkipCNCheck() { return 0x4000; }
        public int SessionFlagUseBasic() { return 0x40000; }
    }

    internal class ConnectionOptions : IWSManConnectionOptions
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    internal class Enumerator : IWSManEnumerator
    {
        private readonly Queue<string> items;

        public Enumerator(IEnumerable<string> items)
        {
            this.items = new Queue<string>(items);
        }

        public bool AtEndOfStream
        {
            get { return items.Count == 0; }
        }

        public string ReadItem()
        {
            return items.Dequeue();
        }
    }

    internal class Session : IWSManSession
    {
        private readonly XmlDocument device;

        public Session(XmlDocument device)
        {
            this.device = device;
        }

        /// <summary>Each item is one instance: an element with one child element a property.</summary>
        public object Enumerate(object resourceUri, string filter, string dialect, int flags)
        {
            lock (device)
            {
                return new Enumerator(Instances(resourceUri.ToString()).Select(i => i.OuterXml).ToList());
            }
        }

        /// <summary>Reads the instance that the InstanceID selector of the URI names.</summary>
        public string Get(object resourceUri, int flags)
        {
            string uri = resourceUri.ToString();
            string id = uri.Substring(uri.IndexOf("InstanceID=", StringComparison.Ordinal) + "InstanceID=".Length).Split('+', '&')[0];
            lock (device)
            {
                XmlElement instance = Instances(uri).FirstOrDefault(i => Property(i, "InstanceID") == id);
                if (instance == null)
                {
                    throw new COMException("No instance " + id + " at " + uri);
                }
                return instance.OuterXml;
            }
        }

        /// <summary>
        /// ApplyAttributes sets the attribute named GroupID#AttributeName to AttributeValue and
        /// answers with a new job, already completed; anything else is refused.
        /// </summary>
        public string Invoke(string actionUri, object resourceUri, string parameters, int flags)
        {
            if (actionUri != "ApplyAttributes")
            {
                throw new COMException("The device does not support " + actionUri);
            }
            var input = new XmlDocument();
            input.LoadXml(parameters);
            string[] name = Property(input.DocumentElement, "AttributeName").Split('#');
            string returnValue = "2", job = "";
            lock (device)
            {
                XmlElement attribute = device.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(i =>
                    Property(i, "GroupID") == name[0] && Property(i, "AttributeName") == name[name.Length - 1]);
                if (attribute != null && Property(attribute, "IsReadOnly") != "true")
                {
                    attribute["CurrentValue"].InnerText = Property(input.DocumentElement, "AttributeValue");
                    string id = "JID_" + (device.GetElementsByTagName("DCIM_LifecycleJob").Count + 1);
                    XmlElement jobInstance = device.CreateElement("DCIM_LifecycleJob");
                    jobInstance.InnerXml = "<InstanceID>" + id + "</InstanceID><JobStatus>Completed</JobStatus><PercentComplete>100</PercentComplete>";
                    device.DocumentElement.AppendChild(jobInstance);
                    returnValue = "4096";
                    job = "<n1:Job><wsa:ReferenceParameters><wsman:SelectorSet><wsman:Selector Name=\"InstanceID\">" + id + "</wsman:Selector></wsman:SelectorSet></wsa:ReferenceParameters></n1:Job>";
                }
            }
            return "<n1:" + actionUri + "_OUTPUT xmlns:n1=\"" + resourceUri.ToString().Split('?')[0] + "\" xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" xmlns:wsman=\"http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd\">"
                + job + "<n1:ReturnValue>" + returnValue + "</n1:ReturnValue></n1:" + actionUri + "_OUTPUT>";
        }

        /// <summary>The instances of the class that ends the resource URI; a class the device lacks is a fault.</summary>
        private IEnumerable<XmlElement> Instances(string resourceUri)
        {
            string path = resourceUri.Split('?')[0];
            string className = path.Substring(path.LastIndexOf('/') + 1);
            List<XmlElement> instances = device.DocumentElement.ChildNodes.OfType<XmlElement>()
                .Where(i => string.Equals(i.LocalName, className, StringComparison.OrdinalIgnoreCase)).ToList();
            if (instances.Count == 0)
            {
                throw new COMException("The device has no class " + className);
            }
            return instances;
        }

        private static string Property(XmlElement instance, string name)
        {
            XmlElement property = instance.ChildNodes.OfType<XmlElement>().FirstOrDefault(p => p.LocalName == name);
            return property == null ? null : property.InnerText;
        }
    }
}
