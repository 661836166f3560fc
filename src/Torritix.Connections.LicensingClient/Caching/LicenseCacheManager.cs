/*
 * Keeps licences in the in-memory cache provider and mirrors their keys and expiry dates to a text
 * file, LicenseCache.lic, so they can be reloaded at the next start. LicenseCacheManager creates
 * the provider, then a CacheSerializer that loads the file's entries into that provider. Only
 * addLicensetoCache, flushCache and deleteCachedLicenseInFile also update the file; the other
 * methods change the in-memory cache alone. CacheSerializer guards its dictionary and the file
 * with a private lock.
 */
using System;
using System.Collections.Generic;
using Torritix.Connections.LicensingClient.Caching.CacheProvider;
using Torritix.Connections.LicensingClient.Caching.CacheProvider.InMemEntCache;
using System.IO;
using Torritix.Connections.LicensingClient.Proxy;

namespace Torritix.Connections.LicensingClient.Caching
{
    /// <summary>
    /// Only expiryDate is written to the file; count is reset to 1 when entries are reloaded.
    /// </summary>
    public class LicenseCachedObject
    {
        public Int32 count { get; set; }

        public DateTime expiryDate { get; set; }

        
    }

    /// <summary>
    /// Holds the file's contents as a key-to-object dictionary and rewrites the whole file after
    /// each change.
    /// </summary>
    class CacheSerializer
    {

        String cacheFile;
        Dictionary<String, LicenseCachedObject> licenseCacheDictionary;
        readonly Object lockObj =new Object();
        /// <summary>
        /// Leaves the dictionary null, so Add, Delete and DeleteAll do nothing on such an instance.
        /// </summary>
        public CacheSerializer()
        {
           
        }

        public CacheSerializer(ICacheProvider cacheProvider)
        {
            var path = ConnectionManager.FilePath;
            if (path != null)
            {
                licenseCacheDictionary = new Dictionary<String, LicenseCachedObject>();


                // The path is concatenated directly, so FilePath must end with a directory
                // separator.
                cacheFile = path + "LicenseCache.lic";

                constructCacheFromPreviousEntries(cacheProvider);
            }
        }

        /// <summary>
        /// Each line is "key=date". For example, "abc=&lt;date&gt;" yields key "abc", count 1 and
        /// that expiry date, which are then added to the provider. A key that contains '=' is cut
        /// at its first '='. A line without '=' or with an unparsable date throws, and the empty
        /// catch stops loading at that line.
        /// </summary>
        private void constructCacheFromPreviousEntries(ICacheProvider cacheProvider)
        {
            lock (lockObj)
            {
                try
                {
                    if (File.Exists(cacheFile))
                    {

                        var fileTxts = File.ReadAllLines(cacheFile);
                        if (fileTxts != null)
                        {

                            foreach (var fileTxt in fileTxts)
                            {
                                var splitBigStr = fileTxt.Split(new char[] { '=' });
                                String licKey = "";
                                 licKey = splitBigStr[0];
                                var licDO = new LicenseCachedObject();
                                licDO.count = 1;
                                licDO.expiryDate = DateTime.Now;
                                var tempDateStr = splitBigStr[1];
                                if (tempDateStr != null)
                                {
                                    // DateTime.Parse uses the current culture, matching the
                                    // ToString used by Serialize; a file written under another
                                    // culture may not parse.
                                    licDO.expiryDate = DateTime.Parse(tempDateStr);
                                }
                                if (!licenseCacheDictionary.ContainsKey(licKey))
                                {
                                    licenseCacheDictionary.Add(licKey, licDO);
                                }

                                // Called for every line, including repeated keys, so the provider
                                // ends up with the last line's object for a key.
                                cacheProvider.addObjtoCache(licKey, licDO, licDO.expiryDate);
                            }
                        }

                    }
                    else
                    {
                        // Serialize writes only to an existing file, so an empty one is created
                        // here.
                        File.Create(cacheFile).Dispose();
                    }
                }
                catch (Exception e1)
                {
                }
            }
        }
            
            

        /// <summary>
        /// A key already in the dictionary is neither updated nor rewritten, so the file keeps its
        /// first expiry date.
        /// </summary>
        public void Add(String licKey, LicenseCachedObject obj)
        {
            lock (lockObj)
            {

                if (licenseCacheDictionary != null)
                {
                    if (!licenseCacheDictionary.ContainsKey(licKey))
                    {
                        licenseCacheDictionary.Add(licKey, obj);
                        Serialize();
                    }
                }
            }
        }

        /// <summary>
        /// Callers hold lockObj. The file is rewritten from the dictionary in full, or emptied when
        /// no keys remain. Write errors are swallowed.
        /// </summary>
        private void Serialize()
        {

            if (File.Exists(cacheFile))
            {
                try
                {
                    if (licenseCacheDictionary.Keys.Count == 0)
                    {
                        File.WriteAllText(cacheFile, "");
                    }
                    else
                    {
                        var fileTxt = new string[licenseCacheDictionary.Keys.Count];
                        int t = 0;
                        foreach (var key in licenseCacheDictionary.Keys)
                        {
                           LicenseCachedObject obj = licenseCacheDictionary[key];
                            fileTxt[t] = key + "=" + obj.expiryDate.ToString();
                           t++;


                        }

                        File.WriteAllLines(cacheFile, fileTxt);

                    }
                }
                catch (Exception e1)
                {
                }
            }
        }

        public void Delete(String licKey)
        {
            lock (lockObj)
            {
                if (licenseCacheDictionary != null)
                {
                    if (licenseCacheDictionary.ContainsKey(licKey))
                    {
                        licenseCacheDictionary.Remove(licKey);
                        Serialize();
                    }
                }
            }
        }

        public void DeleteAll()
        {
            lock (lockObj)
            {
                if (licenseCacheDictionary != null)
                {
                    licenseCacheDictionary.Clear();
                    Serialize();
                }
            }
        }

    }




    /// <summary>
    /// Facade over the cache provider and the file mirror.
    /// </summary>
    public class LicenseCacheManager
    {
        private ICacheProvider cacheProvider;

        private CacheSerializer cacheSerializer;

        public LicenseCacheManager()
        {

           
            cacheProvider = CacheProviderFactory.getCacheProvider("InMemoryEnterpriseCache");

           // Constructing the serializer immediately loads any saved entries into cacheProvider.
           cacheSerializer = new CacheSerializer(cacheProvider);
        }

        /// <summary>
        /// The file is updated before the in-memory add; the file keeps the first date for a key
        /// while the cache may hold a newer object.
        /// </summary>
        public bool addLicensetoCache(String licKey, LicenseCachedObject licDO)
        {
           cacheSerializer.Add(licKey, licDO);
            return cacheProvider.addObjtoCache(licKey, licDO, licDO.expiryDate);
        }

        /// <summary>
        /// Does not touch the file.
        /// </summary>
        public bool addLicensetoCache(String licKey, LicenseCachedObject licDO, bool overWrite)
        {
           return cacheProvider.addObjtoCache(licKey, licDO, licDO.expiryDate, overWrite);
        }

        public LicenseCachedObject getLicenseFromCache(String licKey)
        {
            return (LicenseCachedObject)cacheProvider.getCachedObject(licKey);
        }

        /// <summary>
        /// The file entry remains and is reloaded at the next start unless
        /// deleteCachedLicenseInFile is also called.
        /// </summary>
        public bool removeLicensefromCache(String licPrimaryKey)
        {
            return cacheProvider.removeObjfromCache(licPrimaryKey);
        }

        /// <summary>
        /// Empties the file first, then the in-memory cache.
        /// </summary>
        public bool flushCache()
        {
            cacheSerializer.DeleteAll();
           return cacheProvider.flushCache();
        }

        /// <summary>
        /// Changes only the in-memory cache; see editCachedObject for the loss of expirations.
        /// </summary>
        public bool editObjectInCache(String primarykey, LicenseCachedObject newObject)
        {
           return cacheProvider.editCachedObject(primarykey, newObject);
        }

        public int getCachedObjectsCount()
        {
            return cacheProvider.getCachedObjCount();
        }

        public void deleteCachedLicenseInFile(string licKey)
        {
            cacheSerializer.Delete(licKey);
        }

    }
}
