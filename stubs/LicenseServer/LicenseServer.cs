// Stand-in for the licence web service (Web/LicenseService.asmx), which can't be had here: a small
// SOAP 1.1 server on 127.0.0.1 that answers the six operations the licence client calls. It holds
// no entitlements, so it always refuses: it grants, imports and exports nothing.
// Start: mono LicenseServer.exe PORT
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace LicenseServer
{
    public class LicenseServer
    {
        private const string Tempuri = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();

        public LicenseServer(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/Web/");
        }

        public static void Main(string[] args)
        {
            new LicenseServer(int.Parse(args[0])).Start();
            Console.WriteLine("Licence service stand-in listening on http://127.0.0.1:" + args[0] + "/Web/LicenseService.asmx");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                var request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement operation = (XmlElement)request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
                body = Respond(operation, ref status);
            }
            catch (Exception ex)
            {
                status = 500;
                body = Fault("Client", "Bad request: " + ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Respond(XmlElement operation, ref int status)
        {
            string name = operation.LocalName;
            switch (name)
            {
                case "TestLicense":
                    return Result(name, "The licence service stand-in is up.");
                case "GetLicense":
                    return Result(name, "<isSuccess>false</isSuccess><error>NoSufficientLicenses</error><errorMessage>"
                        + Escape("No licences for " + Parameter(operation, "featureName") + " of " + Parameter(operation, "productName") + ": this service holds no entitlements.")
                        + "</errorMessage><devicesnotallocated><string>" + Escape(Parameter(operation, "serviceTag")) + "</string></devicesnotallocated>");
                case "ViewLicenseStatistics":
                    return Result(name, "");
                case "ImportLicense":
                    return Result(name, "false");
                case "RelinquishLicense":
                    return Result(name, "0");
                case "ExportLicense":
                    status = 500;
                    return Fault("Server", "No entitlements to export: " + Parameter(operation, "entitlementIDs"));
                default:
                    status = 500;
                    return Fault("Client", "Unknown operation " + name);
            }
        }

        private static string Parameter(XmlElement operation, string name)
        {
            foreach (XmlNode child in operation.ChildNodes)
            {
                if (child.LocalName == name)
                {
                    return child.InnerText;
                }
            }
            return "";
        }

        private static string Result(string operation, string content)
        {
            return "<" + operation + "Response xmlns=\"" + Tempuri + "\"><" + operation + "Result>" + content + "</" + operation + "Result></" + operation + "Response>";
        }

        private static string Fault(string code, string message)
        {
            return "<soap:Fault><faultcode>soap:" + code + "</faultcode><faultstring>" + Escape(message) + "</faultstring></soap:Fault>";
        }

        private static string Escape(string text)
        {
            return SecurityElement.Escape(text);
        }
    }
}
