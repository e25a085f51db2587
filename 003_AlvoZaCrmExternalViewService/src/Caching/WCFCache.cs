using System;
using System.Collections.Generic;

namespace AlvoZa.Crm.ExternalView.Service.Caching
{
    /// <summary>
    /// Process-wide cache of WCFCacheItem entries; an entry is gone once its expiration date has
    /// passed.
    /// </summary>
    public class WCFCache
    {
        private static readonly WCFCache _current = new WCFCache();
        private readonly Dictionary<string, WCFCacheItem> _items = new Dictionary<string, WCFCacheItem>();

        public static WCFCache Current
        {
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// The value stored under the key, or null when there is none or it has expired
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock (_items)
                {
                    WCFCacheItem item;
                    if (!_items.TryGetValue(key, out item))
                    {
                        return null;
                    }
                    if (item.ExpirationDate <= DateTime.Now)
                    {
                        _items.Remove(key);
                        return null;
                    }
                    return item.ItemValue;
                }
            }
        }

        /// <summary>
        /// Stores the value under the key until the expiration date
        /// </summary>
        public void Insert(string key, object value, DateTime expirationDate)
        {
            lock (_items)
            {
                _items[key] = new WCFCacheItem(value, expirationDate);
            }
        }
    }
}
