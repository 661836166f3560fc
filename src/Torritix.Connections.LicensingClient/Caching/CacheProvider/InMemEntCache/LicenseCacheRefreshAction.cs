/*
 * Callback attached to cached licences. When an item leaves the cache, it splits the item's key
 * into licence fields and hands the cached count back through LicenseManager.RelinquishLicense.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Torritix.Connections.LicensingClient.Util;

namespace Torritix.Connections.LicensingClient.Caching.CacheProvider.InMemEntCache
{
    [Serializable]
    public class LicenseCacheRefreshAction : ICacheItemRefreshAction
    {
        public void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason)
        {
            try
            {
                // The key must split into at least four fields, with the second parsable as a
                // number. Any failure, including a value that is not a LicenseCachedObject, is
                // swallowed, and no licence is relinquished.
                String[] fieldList = LicenseKeyUtil.getLicenseFieldsfromKey(removedKey);
                LicenseManager.RelinquishLicense(fieldList[0], (float)Convert.ToDouble(fieldList[1]), fieldList[2], fieldList[3],((LicenseCachedObject)expiredValue).count);

            }
            catch (Exception)
            {
            }
        }
    }
}
