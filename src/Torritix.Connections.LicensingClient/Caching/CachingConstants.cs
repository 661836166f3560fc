/*
 * Defaults used by the cache provider when no settings file overrides them.
 */
using System;

namespace Torritix.Connections.LicensingClient.Caching
{ 

    public static class CachingConstants
    {
        public static String licenseFieldDelim = "___:___";

        /// <summary>
        /// 86400 seconds is one day between expiration polls.
        /// </summary>
        public static int pollIntervalSeconds = 86400;

        public static int maxItemsinCache = 20000;

        public static int itemstoDeleteAfterMaximum = 1000;

        /// <summary>
        /// 432000 seconds is five days of sliding idle time.
        /// </summary>
        public static int itemExpiryIfUnused = 432000;

        
    }
}
