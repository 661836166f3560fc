/*
 * Keeps a process-wide map from feature name to a 64-bit value. Access goes through
 * FeatureState.Instance.
 */
using System;
using System.Collections.Generic;
using Torritix.Connections.LicensingClient.Util;

namespace Torritix.Connections.LicensingClient.Caching
{
    public class FeatureState : Singleton<FeatureState>
    {
        private Dictionary<String, Int64> licServFeatureState;

       /// <summary>
       /// Both accessors read and write the singleton's field, whichever object they are called on.
       /// The getter creates the dictionary on first use without locking.
       /// </summary>
       public Dictionary<String, Int64> LicenseFeatureState
        {
            get 
            {
                if (FeatureState.Instance.licServFeatureState != null)
                    return FeatureState.Instance.licServFeatureState;
                else
                {
                    FeatureState.Instance.licServFeatureState = new Dictionary<String, Int64>();
                    return FeatureState.Instance.licServFeatureState;
                }
            
            }
            set
            {
                FeatureState.Instance.licServFeatureState = value;
            }
	

        }

        public void AddStateToFeature(String featureName, Int64 uniqueTimeStampe)
        {
            // lock(this) serializes callers only when they all use the same object, such as
            // Instance. Add throws ArgumentException if featureName is already present.
            lock (this)
            {
                FeatureState.Instance.LicenseFeatureState.Add(featureName, uniqueTimeStampe);
            }
        }

        public void DeleteStateToFeature(String featureName)
        {
            lock (this)
            {
                // Removing an absent name does nothing.
                FeatureState.Instance.LicenseFeatureState.Remove(featureName);
            }
        }
    }
}
