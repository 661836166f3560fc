/*
 * Serializable record of one licensed feature: its product name and numeric version, whether it is
 * enabled, and how many licences are available.
 */
using System;
using System.Collections.Generic;

namespace Torritix.Connections.LicensingClient.Database.Model
{
    [Serializable]
    public class LicenseFeature
    {
        public virtual int FeatureId
        {
            get;
            set;
        }

        public virtual string ProductName
        {
            get;
            set;
        }

        public virtual float ProductVersion
        {
            get;
            set;
        }

        public virtual string FeatureName
        {
            get;
            set;
        }

        public virtual bool IsEnabled
        {
            get;
            set;
        }

        public virtual int AvailableCount
        {
            get;
            set;
        }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public virtual List<Device> DeviceList
        {
            get;
            set;
        }
    }
}
