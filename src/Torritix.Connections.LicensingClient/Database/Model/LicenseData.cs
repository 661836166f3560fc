/*
 * Serializable record of one entitlement: its id, sold, start and end dates, type, transferability
 * and capacity, plus lists of descriptions and features and an attached LicenseFile.
 */
using System;
using System.Collections.Generic;

namespace Torritix.Connections.LicensingClient.Database.Model
{
    [Serializable]
    public class LicenseData
    {
        public virtual string EntitlementId 
        {
            get;
            set;
        }

        public virtual DateTime SoldDate
        {
            get;
            set;
        }
        
        public virtual DateTime StartDate
        {
            get;
            set;
        }
        
        public virtual DateTime EndDate
        {
            get;
            set;
        }
        
        public virtual string LicenseType
        {
            get;
            set;
        }
        
        public virtual bool IsTransferrable
        {
            get;
            set;
        }
        
        public virtual int Capacity
        {
            get;
            set;
        }        
   
        /// <summary>
        /// Both lists stay null until assigned.
        /// </summary>
        public virtual List<LicenseDescription> DescriptionList
        {
            get;
            set;
        }

        /// <summary>
        /// LicenseFile.License can point back to this object, so the two can form a reference
        /// cycle.
        /// </summary>
        public virtual LicenseFile LicenseFile
        {
            get;
            set;
        }

        public virtual List<LicenseFeature> LicenseFeatureList
        {
            get;
            set;
        }

    }
}
