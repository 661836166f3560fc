// Stand-in for Enterprise Library Caching (see Cache.cs): the expirations, the backing store and
// the instrumentation types that the licence client names. Instrumentation records nothing.
using System;
using Microsoft.Practices.EnterpriseLibrary.Caching.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    /// <summary>Expired from the given moment on.</summary>
    public class AbsoluteTime : ICacheItemExpiration
    {
        private readonly DateTime absoluteTime;

        public AbsoluteTime(DateTime absoluteTime)
        {
            this.absoluteTime = absoluteTime.ToUniversalTime();
        }

        public bool HasExpired()
        {
            return DateTime.UtcNow >= absoluteTime;
        }

        public void Notify()
        {
        }
    }

    /// <summary>Expired once the item has not been read for the given span.</summary>
    public class SlidingTime : ICacheItemExpiration
    {
        private readonly TimeSpan itemSlidingExpiration;
        private DateTime lastUsed = DateTime.UtcNow;

        public SlidingTime(TimeSpan slidingExpiration)
        {
            itemSlidingExpiration = slidingExpiration;
        }

        public bool HasExpired()
        {
            return DateTime.UtcNow - lastUsed >= itemSlidingExpiration;
        }

        public void Notify()
        {
            lastUsed = DateTime.UtcNow;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations
{
    /// <summary>Keeps nothing: the cache lives in memory only.</summary>
    public class NullBackingStore : IBackingStore
    {
        public void Add(string key, object value)
        {
        }

        public void Remove(string key)
        {
        }

        public void Flush()
        {
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Diagnostics
{
    public interface ICachingInstrumentationProvider
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Instrumentation
{
    public class CachingInstrumentationProvider : ICachingInstrumentationProvider
    {
        public CachingInstrumentationProvider(string instanceName, bool performanceCountersEnabled, bool eventLoggingEnabled, Common.Instrumentation.NoPrefixNameFormatter nameFormatter)
        {
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Instrumentation
{
    public class NoPrefixNameFormatter
    {
    }
}
