/*
 * Picks a cache provider by type name. Only "InMemoryEnterpriseCache" gives a provider; any other
 * name gives null.
 */
using System;
using Torritix.Connections.LicensingClient.Caching.CacheProvider.InMemEntCache;

namespace Torritix.Connections.LicensingClient.Caching.CacheProvider
{
    public static class CacheProviderFactory
    {
        public static ICacheProvider getCacheProvider(String cacheType)
        {
            // CompareTo is a culture-sensitive comparison that returns 0 only for an equal string;
            // a null cacheType throws NullReferenceException instead of falling through to null.
            if (cacheType.CompareTo("InMemoryEnterpriseCache") == 0)
                return new InMemEntCacheProvider();

            return null;
        }

    }
}
