using System;

namespace AlvoZa.Crm.ExternalView.Service.Caching
{
    /// <summary>
    /// Cache entry for one value. By default it has no absolute expiry (DateTime.MaxValue) and a
    /// zero sliding time; all times are local DateTime.Now.
    /// </summary>
    public class WCFCacheItem
    {
        private object _itemValue;
        /// <summary>
        /// Creation and last-access times are both set at construction, so absolute expiry counts
        /// from creation.
        /// </summary>
        private DateTime _createdDate = DateTime.Now;
        private DateTime _expirationDate = DateTime.MaxValue;
        private TimeSpan _slidingExpirationTime = new TimeSpan();
        private DateTime _lastAccessTime = DateTime.Now;

        public object ItemValue
        {
            get
            {
                return _itemValue;
            }
            set
            {
                _itemValue = value;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
            }
        }
        public DateTime ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;
            }
        }
        public TimeSpan SlidingExpirationTime
        {
            get
            {
                return _slidingExpirationTime;
            }
            set
            {
                _slidingExpirationTime = value;
            }
        }
        public DateTime LastAccessTime
        {
            get
            {
                return _lastAccessTime;
            }
            set
            {
                _lastAccessTime = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemValue">The value of the item being stored</param>
        public WCFCacheItem(object itemValue)
        {
            _itemValue = itemValue;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemValue">The value of the item being stored</param>
        /// <param name="expirationDate">The expiration date of the cached item</param>
        public WCFCacheItem(object itemValue, DateTime expirationDate):this(itemValue)
        {
            _expirationDate = expirationDate;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemValue">The value of the item being stored</param>
        /// <param name="expirationTime">The amount of time until the item expires</param>
        /// <remarks>Absolute Expiration when items are inserted by passing in the expiration time</remarks>
        public WCFCacheItem(object itemValue, TimeSpan expirationTime)
        {
            _itemValue = itemValue;
            // Created at 10:00 with 30 minutes, the entry expires at 10:30. A span that passes
            // DateTime.MaxValue throws ArgumentOutOfRangeException.
            _expirationDate = _createdDate.Add(expirationTime);

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemValue">The value of the item being stored</param>
        /// <param name="expirationTime">The amount of time until the item expires</param>
        /// <param name="slidingExpiration">Determines if the expiration is an absolute or a sliding expiration</param>        
        public WCFCacheItem(object itemValue, TimeSpan expirationTime, bool slidingExpiration)
        {
            _itemValue = itemValue;

            // Sliding mode keeps ExpirationDate at MaxValue, so the entry then has no absolute
            // end.
            if (slidingExpiration)
            {
                _slidingExpirationTime = expirationTime;
            }
            else
            {
                _expirationDate = _createdDate.Add(expirationTime);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemValue">The value of the item being stored</param>
        /// <param name="expirationDate">The expiration date of the cached item</param>
        /// <param name="slidingExpirationTime">Used to signify a sliding expiration</param>
        /// <remarks>Sliding Expiration when items are inserted by passing in the expiration date and last access time</remarks>
        public WCFCacheItem(object itemValue, DateTime expirationDate, TimeSpan slidingExpirationTime)
            : this(itemValue, expirationDate)
        {
            // Both limits are stored; this class neither decides which applies nor updates
            // LastAccessTime.
            _slidingExpirationTime = slidingExpirationTime;
        }
    }

}
