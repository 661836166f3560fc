/*
 * Serializable record of one device: its id, service tag, dormant flag and the number of licences
 * it consumes. Every property is virtual and auto-implemented.
 */
using System;

namespace Torritix.Connections.LicensingClient.Database.Model
{
    [Serializable]
    public class Device
    {
        public virtual int DeviceId { get; set; }

        public virtual string ServiceTag
        {
            get;
            set;
        }

        public virtual bool IsDormant
        {
            get;
            set;
        }

        public virtual int ConsumedLicenseCount
        {
            get;
            set;

        }
    }
}
