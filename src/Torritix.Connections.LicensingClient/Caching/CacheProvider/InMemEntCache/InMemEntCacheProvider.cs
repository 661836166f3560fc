/*
 * Wraps an Enterprise Library CacheManager that keeps licence objects in memory, each with an
 * absolute expiry date and a sliding idle timeout. The constructor calls the parameterless
 * InitializeCacheProvider, which reads optional overrides from a fixed settings file, configures
 * the library's default container and stores its default cache manager in cm. Every other method
 * works on cm, so that call must come first. The bool overload instead builds a cache, scavenger
 * and poll timer by hand. Items added through addObjtoCache carry a LicenseCacheRefreshAction that
 * the library invokes when it removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations;
using Microsoft.Practices.EnterpriseLibrary.Common.Instrumentation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Caching.Instrumentation;
using Microsoft.Practices.EnterpriseLibrary.Caching.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;


namespace Torritix.Connections.LicensingClient.Caching.CacheProvider.InMemEntCache
{
    /// <summary>
    /// Cache operations stub for the hand-built ScavengerTask: it reports an empty cache and
    /// ignores removals, so scavenging through it finds nothing to evict.
    /// </summary>
    public class NullCacheOperation : ICacheOperations
    {
        public int Count
        {
            get { return 0; }

        }


        public Hashtable CurrentCacheState
        {
            get { return new Hashtable(); }
        }

        public void RemoveItemFromCache(string key, CacheItemRemovedReason removalReason)
        {

        }
    }


    public class InMemEntCacheProvider : ICacheProvider
    {
        /// <summary>
        /// Set by either InitializeCacheProvider overload; null until one has run.
        /// </summary>
        protected CacheManager cm;

        /// <summary>
        /// Assigned only by the bool overload; the parameterless overload leaves it unset.
        /// </summary>
        private Cache cache;

        /// <summary>
        /// Idle timeout in seconds for the sliding expiration. It starts at the constant (432000 s,
        /// five days) and a settings file can override it.
        /// </summary>
        private int ObjectExpirySeconds = CachingConstants.itemExpiryIfUnused;

        public InMemEntCacheProvider()
        {
            InitializeCacheProvider();
        }

        /// <summary>
        /// Builds the cache manager directly from parts: a NullBackingStore (nothing persisted), an
        /// ExpirationTask and a ScavengerTask wired to NullCacheOperation, and a poll timer. The
        /// isDebug argument does not affect the result.
        /// </summary>
        public void InitializeCacheProvider(bool isDebug)
        {
            String settingsFile = "c:\\temp\\scom\\licensing-cache-settings.txt";

            int pollInterval = CachingConstants.pollIntervalSeconds;

            int maxItemsInCache = CachingConstants.maxItemsinCache;

            int itemstoDeleteAfterMax = CachingConstants.itemstoDeleteAfterMaximum;

            if (File.Exists(settingsFile))
            {
                var settings = new Dictionary<String, int>();
                foreach (string line in File.ReadAllLines(settingsFile))
                {
                    // Each line must be "name=number". A line without '=' throws at splitRes[1], a
                    // non-numeric value throws in Convert.ToInt32, and a repeated name throws in
                    // Dictionary.Add.
                    string[] splitRes = Regex.Split(line, "=");
                    settings.Add(splitRes[0], Convert.ToInt32(splitRes[1]));
                }

                // All four names must be present, or the indexer throws KeyNotFoundException. For
                // example, "PollWhetherItemsAreExpiredIntervalSeconds=60" gives pollInterval 60.
                pollInterval = settings["PollWhetherItemsAreExpiredIntervalSeconds"];
                maxItemsInCache = settings["StartScavengingAfterItemCount"];
                itemstoDeleteAfterMax = settings["WhenScavengingRemoveItemCount"];
                ObjectExpirySeconds = settings["ObjectExpirySeconds"];
            }

            IBackingStore backStore = new NullBackingStore();

             var instrumentationProvider = new CachingInstrumentationProvider("myInstance", false, false, new NoPrefixNameFormatter());

            cache = new Cache(backStore, instrumentationProvider);

                // The ScavengerTask takes the remove count first and the start-scavenging
                // threshold second, so with defaults it removes 1000 items once 20000 are held.
                var background = new BackgroundScheduler(new ExpirationTask(null, instrumentationProvider), new ScavengerTask(itemstoDeleteAfterMax, maxItemsInCache, new NullCacheOperation(), instrumentationProvider), instrumentationProvider);


                cm = new CacheManager(cache, background, new ExpirationPollTimer(pollInterval));
        }

        /// <summary>
        /// Called by the constructor. It resets ObjectExpirySeconds to the constant when the
        /// settings file is absent, so a stale override from an earlier call does not survive.
        /// </summary>
        public void InitializeCacheProvider()
        {
            try
            {
                String settingsFile = "c:\\temp\\scom\\licensing-cache-settings.txt";

                int pollInterval;

                int maxItemsInCache;

                int itemstoDeleteAfterMax;

                if (File.Exists(settingsFile))
                {
                    var settings = new Dictionary<String, int>();
                    foreach (string line in File.ReadAllLines(settingsFile))
                    {
                        string[] splitRes = Regex.Split(line, "=");
                        settings.Add(splitRes[0], Convert.ToInt32(splitRes[1]));
                    }

                    pollInterval = settings["PollWhetherItemsAreExpiredIntervalSeconds"];
                    maxItemsInCache = settings["StartScavengingAfterItemCount"];
                    itemstoDeleteAfterMax = settings["WhenScavengingRemoveItemCount"];
                    ObjectExpirySeconds = settings["ObjectExpirySeconds"];
                }
                else
                {
                    pollInterval = CachingConstants.pollIntervalSeconds;
                    maxItemsInCache = CachingConstants.maxItemsinCache;
                    itemstoDeleteAfterMax = CachingConstants.itemstoDeleteAfterMaximum;
                    ObjectExpirySeconds = CachingConstants.itemExpiryIfUnused;
                }

                ConfigurationSourceBuilder sourceBuilder = new ConfigurationSourceBuilder();

                // Registers an in-memory cache manager named "LicenseCacheManager" and marks it as
                // the default, which is why the parameterless CacheFactory.GetCacheManager call
                // below returns it.
                sourceBuilder.ConfigureCaching().ForCacheManagerNamed("LicenseCacheManager").WithOptions.PollWhetherItemsAreExpiredIntervalSeconds(pollInterval).StartScavengingAfterItemCount(maxItemsInCache).WhenScavengingRemoveItemCount(itemstoDeleteAfterMax).UseAsDefaultCache().StoreInMemory();



                var configSource = new DictionaryConfigurationSource();
                sourceBuilder.UpdateConfigurationWithReplace(configSource);
                // Replaces the process-wide Enterprise Library container, so any other code that
                // resolves from EnterpriseLibraryContainer.Current afterwards sees this
                // configuration.
                EnterpriseLibraryContainer.Current = EnterpriseLibraryContainer.CreateDefaultContainer(configSource);




                cm = (CacheManager)CacheFactory.GetCacheManager();
            }
            catch (Exception e)
            {

                throw e;
            }
        }


        /// <summary>
        /// The item expires when either expiration fires: at expiryDate, or after
        /// ObjectExpirySeconds without access. With the defaults, an unread item lasts at most five
        /// days even if expiryDate is later. Always returns true.
        /// </summary>
        public bool addObjtoCache(String licKey, Object licDO, DateTime expiryDate)
        {
            var chrm = new LicenseCacheRefreshAction();


            ICacheItemExpiration[] expirations = {
                                                     new AbsoluteTime(expiryDate),
                                                     new SlidingTime(TimeSpan.FromSeconds(ObjectExpirySeconds))};


            cm.Add(licKey, licDO, CacheItemPriority.Normal, chrm, expirations);
            return true;
        }

        /// <summary>
        /// With overWrite false an existing key is left as is and false is returned. With overWrite
        /// true any existing item is removed first, then re-added with fresh expirations.
        /// </summary>
        public bool addObjtoCache(String licKey, Object licDO, DateTime expiryDate, bool overWrite)
        {
            if (overWrite)
            {
                if (cm.Contains(licKey))
                {
                    cm.Remove(licKey);
                }
            }
            else
            {
                if (cm.Contains(licKey))
                {
                    return false;
                }
            }

            return addObjtoCache(licKey, licDO, expiryDate);
        }

        /// <summary>
        /// Returns null both for an absent key and for a key whose stored value is null.
        /// </summary>
        public Object getCachedObject(String licKey)
        {
            if (cm.Contains(licKey))
            {
                var cachedData = cm.GetData(licKey);
                return cachedData;
            }
            else
            {
                return null;
            }
        }

        public bool removeObjfromCache(String licPrimaryKey)
        {
            cm.Remove(licPrimaryKey);
            return true;
        }

        public bool flushCache()
        {
            cm.Flush();
            return true;

        }

        /// <summary>
        /// Uses the two-argument Add, so the stored object has neither the absolute and sliding
        /// expirations nor the refresh action that addObjtoCache attaches.
        /// </summary>
        public bool editCachedObject(String primarykey, Object newObject)
        {
            if (cm.Contains(primarykey))
            {
            	cm.Remove(primarykey);
                cm.Add(primarykey,newObject);
            }
            else
            {
                cm.Add(primarykey,newObject);
            }
            return true;
        }

        public int getCachedObjCount()
        {
            return cm.Count;
        }


    }
}
