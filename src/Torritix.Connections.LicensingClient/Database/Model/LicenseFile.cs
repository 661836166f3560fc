/*
 * Serializable record linking an entitlement id and its XML text to the LicenseData it belongs to.
 */
using System;

namespace Torritix.Connections.LicensingClient.Database.Model
{
    [Serializable]
    public class LicenseFile
    {
        public virtual LicenseData License
        {
            get;
            set;
        }

        public virtual string EntitlementId
        {
            get;
            set;
        }

        public virtual string XmlFile
        {
            get;
            set;
        }
    }
}
