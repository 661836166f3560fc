/*
 * Serializable record of one description of an entitlement, with its own id, the entitlement id
 * and the language of the text.
 */
using System;

namespace Torritix.Connections.LicensingClient.Database.Model
{
    [Serializable]
    public class LicenseDescription
    {
        public virtual int Id { get; set; }

        public virtual string EntitlementId
        {
            get;
            set;
        }

        public virtual string Language
        {
            get;
            set;
        }

        public virtual string Description
        {
            get;
            set;
        }        
    }
}
