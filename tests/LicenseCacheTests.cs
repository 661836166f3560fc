/*
 * Exercises the licence cache at three levels: the manager held by the connection manager
 * singleton, managers built against fresh folders, and an in-memory provider built by hand. Each
 * test stores grants under keys made of delimited fields, then checks both the objects in memory
 * and the LicenseCache.lic file, where each line is key=expiry date. Tests on the shared manager
 * work in the fixture's licence folder and expect it to end empty, since later tests in the
 * collection read the same file. Tests with a private folder switch the client's folder only while
 * a manager is constructed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Torritix.Connections.LicensingClient;
using Torritix.Connections.LicensingClient.Caching;
using Torritix.Connections.LicensingClient.Caching.CacheProvider.InMemEntCache;
using Torritix.Connections.LicensingClient.Proxy;
using Torritix.Connections.LicensingClient.Util;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class LicenseCacheTests
    {
        private readonly ServiceFixture service;

        public LicenseCacheTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Joins "Cached", "2", the feature and the tag with CachingConstants.licenseFieldDelim, so
        /// Key("A") is those four fields in that order; the first three line up with the product,
        /// version and feature that the last test passes to ViewLicenseStatistics.
        /// </summary>
        private static string Key(string tag, string feature = "Monitoring")
        {
            return "Cached" + CachingConstants.licenseFieldDelim + "2" + CachingConstants.licenseFieldDelim + feature + CachingConstants.licenseFieldDelim + tag;
        }

        /// <summary>
        /// Keeps the text before the first '=' of each line, so a line "key=date" yields just the
        /// key and checks do not depend on how the date was formatted.
        /// </summary>
        private static string[] FileKeys(string folder)
        {
            return File.ReadAllLines(folder + "LicenseCache.lic").Select(l => l.Split('=')[0]).ToArray();
        }

        /// <summary>
        /// A negative day count gives a grant that has already expired, which the expiry test
        /// needs.
        /// </summary>
        private static LicenseCachedObject Grant(int days)
        {
            return new LicenseCachedObject { count = 1, expiryDate = DateTime.Now.AddDays(days) };
        }

        /// <summary>A cache manager whose file is in the folder given; the client's own folder is set back at once.</summary>
        private LicenseCacheManager CacheIn(string folder)
        {
            // Initialize has to come before the constructor because the tests expect the new
            // manager's file in this folder; switching back right after keeps every other test on
            // the fixture's folder.
            LicenseManager.Initialize(folder);
            var cache = new LicenseCacheManager();
            LicenseManager.Initialize(service.LicenseFolder);
            return cache;
        }

        [Fact]
        public void ConfigureCreatesTheCacheOnce()
        {
            // The fixture has already configured the client, so the singleton holds a manager and
            // its file exists before this test starts.
            LicenseCacheManager first = Singleton<ConnectionManager>.Instance.LicenseCacheManager;
            Assert.NotNull(first);
            Assert.True(File.Exists(service.LicenseFolder + "LicenseCache.lic"));
            LicenseManager.Configure(service.Url, 30, null);
            // A second Configure with the same URL must keep the very same manager instance, not
            // build a new one.
            Assert.Same(first, Singleton<ConnectionManager>.Instance.LicenseCacheManager);
        }

        [Fact]
        public void CacheManagerKeepsItemsAndTheirFile()
        {
            string folder = ServiceFixture.NewFolder();
            LicenseCacheManager cache = CacheIn(folder);
            LicenseCachedObject grant = Grant(1);
            cache.addLicensetoCache(Key("A"), grant);
            // The expected line is the key, '=', then DateTime's default ToString of the expiry,
            // so this check depends on that format.
            Assert.Equal(new[] { Key("A") + "=" + grant.expiryDate }, File.ReadAllLines(folder + "LicenseCache.lic"));
            // Same, not Equal: the cache is expected to hand back the stored object itself.
            Assert.Same(grant, cache.getLicenseFromCache(Key("A")));
            Assert.Equal(1, cache.getCachedObjectsCount());

            LicenseCachedObject edited = Grant(2);
            cache.editObjectInCache(Key("A"), edited);
            Assert.Same(edited, cache.getLicenseFromCache(Key("A")));

            cache.removeLicensefromCache(Key("A"));
            Assert.Null(cache.getLicenseFromCache(Key("A")));
            // For this manager the file line outlives removal from memory; only
            // deleteCachedLicenseInFile takes it out.
            Assert.Equal(new[] { Key("A") }, FileKeys(folder));
            cache.deleteCachedLicenseInFile(Key("A"));
            Assert.Empty(FileKeys(folder));

            cache.addLicensetoCache(Key("B"), Grant(1));
            // A flush is expected to empty both memory and the file in one call.
            cache.flushCache();
            Assert.Equal(0, cache.getCachedObjectsCount());
            Assert.Empty(FileKeys(folder));
        }

        [Fact]
        public void FileKeepsTheFirstDateAndIsReloaded()
        {
            string folder = ServiceFixture.NewFolder();
            LicenseCacheManager cache = CacheIn(folder);
            LicenseCachedObject first = Grant(1);
            cache.addLicensetoCache(Key("C"), first);
            // A second add under the same key is expected to leave the first expiry date in the
            // file.
            cache.addLicensetoCache(Key("C"), Grant(3));
            Assert.Equal(new[] { Key("C") + "=" + first.expiryDate }, File.ReadAllLines(folder + "LicenseCache.lic"));

            // A new manager on the same folder has to load the single line back from the file.
            LicenseCacheManager reloaded = CacheIn(folder);
            Assert.Equal(1, reloaded.getCachedObjectsCount());
            // Compared as strings because the file holds only the formatted date, which drops the
            // fractions of a second that an exact DateTime comparison would see.
            Assert.Equal(first.expiryDate.ToString(), reloaded.getLicenseFromCache(Key("C")).expiryDate.ToString());
            reloaded.flushCache();
            cache.flushCache();
        }

        [Fact]
        public void RemovedFlushedAndExpiredGrantsAreHandedBack()
        {
            LicenseCacheManager cache = Singleton<ConnectionManager>.Instance.LicenseCacheManager;
            // Marks feature "Flushed" as in use so the flush below can be seen handing its grant
            // back by clearing that entry.
            Singleton<FeatureState>.Instance.LicenseFeatureState["Flushed"] = 1;
            cache.addLicensetoCache(Key("Flushed", "Flushed"), Grant(1));
            cache.flushCache();
            Assert.False(Singleton<FeatureState>.Instance.LicenseFeatureState.ContainsKey("Flushed"));

            cache.addLicensetoCache(Key("Removed"), Grant(1));
            // Written to the file like any other grant even though it expired a day ago.
            cache.addLicensetoCache(Key("Expired"), Grant(-1));
            Assert.Equal(2, FileKeys(service.LicenseFolder).Length);

            cache.removeLicensefromCache(Key("Removed"));
            // On the shared manager, removing a grant is expected to drop its line from the file
            // as well.
            Assert.Equal(new[] { Key("Expired") }, FileKeys(service.LicenseFolder));

            // Polls at most 50 times at 100 ms, about five seconds, for the expired line to go;
            // the fixture's one-second poll interval keeps the expected wait well inside that.
            for (int i = 0; i < 50 && FileKeys(service.LicenseFolder).Length > 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Empty(FileKeys(service.LicenseFolder));
            Assert.Equal(0, cache.getCachedObjectsCount());
        }

        [Fact]
        public void ProviderBuiltByHandKeepsItems()
        {
            var provider = new InMemEntCacheProvider();
            // Creates an in-memory provider directly, with no manager in front of it.
            provider.InitializeCacheProvider(true);
            provider.addObjtoCache(Key("Hand"), Grant(1), DateTime.Now.AddDays(1));
            // With false as the last argument, adding an existing key is expected to return false.
            Assert.False(provider.addObjtoCache(Key("Hand"), Grant(1), DateTime.Now.AddDays(1), false));
            Assert.NotNull(provider.getCachedObject(Key("Hand")));
            provider.removeObjfromCache(Key("Hand"));
            Assert.Null(provider.getCachedObject(Key("Hand")));
            // Editing a key that is no longer there is expected not to throw.
            provider.editCachedObject(Key("Hand"), Grant(1));
            provider.flushCache();
            Assert.Equal(0, provider.getCachedObjCount());
        }

        [Fact]
        public void NoLicenceDataFlushesTheCache()
        {
            LicenseCacheManager cache = Singleton<ConnectionManager>.Instance.LicenseCacheManager;
            // The key's product, version and feature match the statistics request below.
            cache.addLicensetoCache(Key("Flushed"), Grant(1));
            LicenseManager.ViewLicenseStatistics("Cached", 2.0f, "Monitoring");
            Assert.Equal(0, cache.getCachedObjectsCount());
            Assert.Empty(FileKeys(service.LicenseFolder));
        }
    }
}
