// Stand-in for Enterprise Library Caching (see Cache.cs): the fluent configuration, the
// container and the factory that build the default in-memory cache manager.
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations;
using Microsoft.Practices.EnterpriseLibrary.Caching.Instrumentation;
using Microsoft.Practices.EnterpriseLibrary.Common.Instrumentation;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class CacheManagerSettings
    {
        public string Name;
        public int PollIntervalSeconds;
        public int MaximumElementsInCacheBeforeScavenging;
        public int NumberToRemoveWhenScavenging;
    }

    public class CachingSettings
    {
        public const string SectionName = "cachingConfiguration";
        public string DefaultCacheManager;
        public Dictionary<string, CacheManagerSettings> CacheManagers = new Dictionary<string, CacheManagerSettings>();
    }

    public class ConfigurationSourceBuilder
    {
        private readonly CachingSettings caching = new CachingSettings();

        public CachingConfiguration ConfigureCaching()
        {
            return new CachingConfiguration(caching);
        }

        public void UpdateConfigurationWithReplace(DictionaryConfigurationSource configurationSource)
        {
            configurationSource.Sections[CachingSettings.SectionName] = caching;
        }
    }

    public class CachingConfiguration
    {
        private readonly CachingSettings caching;

        public CachingConfiguration(CachingSettings caching)
        {
            this.caching = caching;
        }

        public CacheManagerOptions ForCacheManagerNamed(string name)
        {
            var settings = new CacheManagerSettings { Name = name };
            caching.CacheManagers[name] = settings;
            return new CacheManagerOptions(caching, settings);
        }
    }

    public class CacheManagerOptions
    {
        private readonly CachingSettings caching;
        private readonly CacheManagerSettings settings;

        public CacheManagerOptions(CachingSettings caching, CacheManagerSettings settings)
        {
            this.caching = caching;
            this.settings = settings;
        }

        public CacheManagerOptions WithOptions
        {
            get { return this; }
        }

        public CacheManagerOptions PollWhetherItemsAreExpiredIntervalSeconds(int seconds)
        {
            settings.PollIntervalSeconds = seconds;
            return this;
        }

        public CacheManagerOptions StartScavengingAfterItemCount(int count)
        {
            settings.MaximumElementsInCacheBeforeScavenging = count;
            return this;
        }

        public CacheManagerOptions WhenScavengingRemoveItemCount(int count)
        {
            settings.NumberToRemoveWhenScavenging = count;
            return this;
        }

        public CacheManagerOptions UseAsDefaultCache()
        {
            caching.DefaultCacheManager = settings.Name;
            return this;
        }

        /// <summary>In memory is the only store this stand-in has.</summary>
        public void StoreInMemory()
        {
        }
    }

    public class DictionaryConfigurationSource
    {
        public readonly Dictionary<string, object> Sections = new Dictionary<string, object>();
    }

    /// <summary>Builds each configured cache manager once, on first request.</summary>
    public class EnterpriseLibraryContainer
    {
        private readonly CachingSettings caching;
        private readonly Dictionary<string, CacheManager> managers = new Dictionary<string, CacheManager>();

        private EnterpriseLibraryContainer(CachingSettings caching)
        {
            this.caching = caching;
        }

        /// <summary>
        /// Unset, this property is null in this stub, so CacheFactory.GetCacheManager fails with
        /// NullReferenceException. Enterprise Library instead builds a default container from the
        /// application configuration on first read.
        /// </summary>
        public static EnterpriseLibraryContainer Current { get; set; }

        public static EnterpriseLibraryContainer CreateDefaultContainer(DictionaryConfigurationSource configurationSource)
        {
            return new EnterpriseLibraryContainer((CachingSettings)configurationSource.Sections[CachingSettings.SectionName]);
        }

        public CacheManager GetCacheManager(string name)
        {
            lock (managers)
            {
                CacheManager manager;
                if (!managers.TryGetValue(name, out manager))
                {
                    // A name that was never configured throws KeyNotFoundException in this stub,
                    // where Enterprise Library's container throws an ActivationException.
                    CacheManagerSettings settings = caching.CacheManagers[name];
                    var instrumentation = new CachingInstrumentationProvider(name, false, false, new NoPrefixNameFormatter());
                    var cache = new Cache(new NullBackingStore(), instrumentation);
                    var scheduler = new BackgroundScheduler(new ExpirationTask(cache, instrumentation),
                        new ScavengerTask(settings.NumberToRemoveWhenScavenging, settings.MaximumElementsInCacheBeforeScavenging, cache, instrumentation),
                        instrumentation);
                    manager = new CacheManager(cache, scheduler, new ExpirationPollTimer(settings.PollIntervalSeconds));
                    managers.Add(name, manager);
                }
                return manager;
            }
        }

        public CacheManager GetDefaultCacheManager()
        {
            return GetCacheManager(caching.DefaultCacheManager);
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public static class CacheFactory
    {
        public static CacheManager GetCacheManager()
        {
            return Common.Configuration.EnterpriseLibraryContainer.Current.GetDefaultCacheManager();
        }
    }
}
