// Stand-in for Enterprise Library Caching, which no package registry here serves: a small
// in-memory cache written from what the licence client calls. Items leave it on Remove, Flush,
// replacement, the expiration poll or scavenging, and each removal calls the item's refresh action.
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Caching.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority { None, Low, Normal, High, NotRemovable }

    public enum CacheItemRemovedReason { Expired, Removed, Scavenged, Unknown }

    public interface ICacheItemRefreshAction
    {
        void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason);
    }

    public interface ICacheItemExpiration
    {
        bool HasExpired();

        /// <summary>Told each time the item is read.</summary>
        void Notify();
    }

    public interface IBackingStore
    {
        void Add(string key, object value);
        void Remove(string key);
        void Flush();
    }

    /// <summary>What expiration and scavenging work on: a cache's items and a way to remove one.</summary>
    public interface ICacheOperations
    {
        int Count { get; }
        Hashtable CurrentCacheState { get; }
        void RemoveItemFromCache(string key, CacheItemRemovedReason removalReason);
    }

    public class CacheItem
    {
        public CacheItem(string key, object value, CacheItemPriority priority, ICacheItemRefreshAction refreshAction, ICacheItemExpiration[] expirations)
        {
            Key = key;
            Value = value;
            Priority = priority;
            RefreshAction = refreshAction;
            Expirations = expirations ?? new ICacheItemExpiration[0];
            LastAccessed = DateTime.UtcNow;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }
        public CacheItemPriority Priority { get; private set; }
        public ICacheItemRefreshAction RefreshAction { get; private set; }
        public ICacheItemExpiration[] Expirations { get; private set; }
        public DateTime LastAccessed { get; private set; }

        public bool HasExpired()
        {
            return Expirations.Any(e => e.HasExpired());
        }

        internal void Touch()
        {
            LastAccessed = DateTime.UtcNow;
            foreach (ICacheItemExpiration expiration in Expirations)
            {
                expiration.Notify();
            }
        }

        internal void Removed(CacheItemRemovedReason reason)
        {
            if (RefreshAction != null)
            {
                // The refresh action runs synchronously on the thread that removes the item in
                // this stub, whereas Enterprise Library hands it to a thread pool thread.
                RefreshAction.Refresh(Key, Value, reason);
            }
        }
    }

    public class Cache : ICacheOperations
    {
        private readonly Hashtable items = new Hashtable();
        private readonly IBackingStore backingStore;

        public Cache(IBackingStore backingStore, ICachingInstrumentationProvider instrumentationProvider)
        {
            this.backingStore = backingStore;
        }

        public int Count
        {
            get { lock (items) { return items.Count; } }
        }

        public Hashtable CurrentCacheState
        {
            get { lock (items) { return (Hashtable)items.Clone(); } }
        }

        public void Add(CacheItem item)
        {
            CacheItem old;
            lock (items)
            {
                old = (CacheItem)items[item.Key];
                items[item.Key] = item;
            }
            backingStore.Add(item.Key, item.Value);
            if (old != null)
            {
                old.Removed(CacheItemRemovedReason.Removed);
            }
        }

        public bool Contains(string key)
        {
            lock (items) { return items.ContainsKey(key); }
        }

        public object GetData(string key)
        {
            CacheItem item;
            lock (items) { item = (CacheItem)items[key]; }
            if (item == null)
            {
                return null;
            }
            // An item whose expiration has passed is still returned here until the poll removes
            // it. Enterprise Library's GetData instead removes an expired item, with reason
            // Expired, and returns null.
            item.Touch();
            return item.Value;
        }

        public void RemoveItemFromCache(string key, CacheItemRemovedReason removalReason)
        {
            CacheItem item;
            lock (items)
            {
                item = (CacheItem)items[key];
                items.Remove(key);
            }
            if (item != null)
            {
                backingStore.Remove(key);
                item.Removed(removalReason);
            }
        }

        public void Flush()
        {
            Hashtable flushed;
            lock (items)
            {
                flushed = (Hashtable)items.Clone();
                items.Clear();
            }
            backingStore.Flush();
            foreach (CacheItem item in flushed.Values)
            {
                item.Removed(CacheItemRemovedReason.Removed);
            }
        }
    }

    /// <summary>Removes the expired items; with no operations of its own it sweeps the cache it is handed.</summary>
    public class ExpirationTask
    {
        private readonly ICacheOperations cacheOperations;

        public ExpirationTask(ICacheOperations cacheOperations, ICachingInstrumentationProvider instrumentationProvider)
        {
            this.cacheOperations = cacheOperations;
        }

        public void DoExpirations(ICacheOperations cache)
        {
            ICacheOperations operations = cacheOperations ?? cache;
            foreach (CacheItem item in operations.CurrentCacheState.Values)
            {
                if (item.HasExpired())
                {
                    operations.RemoveItemFromCache(item.Key, CacheItemRemovedReason.Expired);
                }
            }
        }
    }

    /// <summary>Once its operations hold more than the maximum, removes the lowest priority, least recently read items.</summary>
    public class ScavengerTask
    {
        private readonly int numberToRemoveWhenScavenging;
        private readonly int maximumElementsInCacheBeforeScavenging;
        private readonly ICacheOperations cacheOperations;

        public ScavengerTask(int numberToRemoveWhenScavenging, int maximumElementsInCacheBeforeScavenging, ICacheOperations cacheOperations, ICachingInstrumentationProvider instrumentationProvider)
        {
            this.numberToRemoveWhenScavenging = numberToRemoveWhenScavenging;
            this.maximumElementsInCacheBeforeScavenging = maximumElementsInCacheBeforeScavenging;
            this.cacheOperations = cacheOperations;
        }

        public void DoScavenging()
        {
            if (cacheOperations.Count <= maximumElementsInCacheBeforeScavenging)
            {
                return;
            }
            var victims = cacheOperations.CurrentCacheState.Values.Cast<CacheItem>()
                .Where(i => i.Priority != CacheItemPriority.NotRemovable)
                .OrderBy(i => i.Priority).ThenBy(i => i.LastAccessed)
                .Take(numberToRemoveWhenScavenging);
            foreach (CacheItem item in victims)
            {
                cacheOperations.RemoveItemFromCache(item.Key, CacheItemRemovedReason.Scavenged);
            }
        }
    }

    public class BackgroundScheduler
    {
        private readonly ExpirationTask expirationTask;
        private readonly ScavengerTask scavengerTask;

        public BackgroundScheduler(ExpirationTask expirationTask, ScavengerTask scavengerTask, ICachingInstrumentationProvider instrumentationProvider)
        {
            this.expirationTask = expirationTask;
            this.scavengerTask = scavengerTask;
        }

        public void ExpirationTimeoutExpired(ICacheOperations cache)
        {
            expirationTask.DoExpirations(cache);
        }

        public void StartScavenging()
        {
            scavengerTask.DoScavenging();
        }
    }

    /// <summary>Calls back every pollIntervalSeconds on a pool thread, which keeps no process alive.</summary>
    public class ExpirationPollTimer
    {
        private readonly int pollIntervalSeconds;
        private Timer timer;

        public ExpirationPollTimer(int pollIntervalSeconds)
        {
            this.pollIntervalSeconds = pollIntervalSeconds;
        }

        public void StartPolling(Action callback)
        {
            TimeSpan interval = TimeSpan.FromSeconds(pollIntervalSeconds);
            timer = new Timer(state => callback(), null, interval, interval);
        }
    }

    public class CacheManager
    {
        private readonly Cache cache;
        private readonly BackgroundScheduler scheduler;
        private readonly ExpirationPollTimer pollTimer;

        public CacheManager(Cache cache, BackgroundScheduler scheduler, ExpirationPollTimer pollTimer)
        {
            this.cache = cache;
            this.scheduler = scheduler;
            this.pollTimer = pollTimer;
            pollTimer.StartPolling(() => scheduler.ExpirationTimeoutExpired(cache));
        }

        public int Count
        {
            get { return cache.Count; }
        }

        /// <summary>No expiry and no refresh action.</summary>
        public void Add(string key, object value)
        {
            Add(key, value, CacheItemPriority.Normal, null);
        }

        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            cache.Add(new CacheItem(key, value, scavengingPriority, refreshAction, expirations));
            // Scavenging runs here on the caller's thread right after each add, whereas Enterprise
            // Library schedules it in the background.
            scheduler.StartScavenging();
        }

        public bool Contains(string key)
        {
            return cache.Contains(key);
        }

        public object GetData(string key)
        {
            return cache.GetData(key);
        }

        public void Remove(string key)
        {
            cache.RemoveItemFromCache(key, CacheItemRemovedReason.Removed);
        }

        public void Flush()
        {
            cache.Flush();
        }
    }
}
