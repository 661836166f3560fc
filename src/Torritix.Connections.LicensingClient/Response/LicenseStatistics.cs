using System.Xml.Serialization;
using Torritix.Connections.LicensingClient.Proxy;

namespace Torritix.Connections.LicensingClient.Response
{
    /// <summary>
    /// Response object that carries license usage counts and health back to the caller. When
    /// ResponseCode is not Success, check ErrorType and LicensingException rather than relying on
    /// the count fields.
    /// </summary>
    public class LicenseStatistics
    {
        //Response code, success or failure?
        public virtual ResponseCode ResponseCode { get; set; }


        // will store the error type if any exception happened
        public virtual ErrorType ErrorType { get; set; }

        // Holds the total seat count
        public virtual int TotalCapacity { get; set; }

        // Holds the available seat count
        public virtual int AvailableCount { get; set; }

        // Holds the number of nodes in use
        public virtual int NodeInUse { get; set; }

        // Holds the number of licenses assigned to a particular feature
        public virtual int LicensesAllocatedForFeature { get; set; }
        
        // Returns the devices not allocated
        public virtual string[] devicesNotAllocated { get; set; }

        //Holds the status of the license
        public virtual LicenseHealth LicenseHealth { get; set; }


        // Holds the exception, if any,  that came back from the server
        public virtual Proxy.LicensingException LicensingException { get; set; }
    }
}
