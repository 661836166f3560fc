/*
 * Declares a contract for a string-keyed object cache whose entries carry an expiry date; its add,
 * remove, edit and flush calls return a bool for success or failure.
 */
using System;

namespace Torritix.Connections.LicensingClient.Caching.CacheProvider
{
    public interface ICacheProvider
    {
        void InitializeCacheProvider();

        bool addObjtoCache(string key, Object obj, DateTime expiryDate);

        bool addObjtoCache(string key, Object obj, DateTime expiryDate, bool overwrite);

        bool removeObjfromCache(string key);


        Object getCachedObject(string key);

        bool flushCache();

        int getCachedObjCount();

        bool editCachedObject(string key, Object newObj);
    }
}
