/*
 * Holds the cache state for one cached entity type: the refresh flag, the table cache version and
 * the object and method used to retrieve its data. Most other properties simply read through to
 * the wrapped CachedEntityType. Lock hands out one synchronization object per primary table name
 * from a static map, so every descriptor naming the same table gets the same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using BrariVan.Utility.Common;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal sealed class CachedEntityDescriptor
    {
        #region Class Data

        private CachedEntityType _cachedEntityType;
        /// <summary>
        /// Starts as true, so a new descriptor reports that it needs loading until a caller clears
        /// the flag.
        /// </summary>
        private bool _isMarkedForRefresh                = true;

        private int _tableCacheVersion;

        private object _lock;

        private object _retrieverObject;
        private MethodInfo _retrieverMethod;

        #endregion Class Data

		private CachedEntityDescriptor()
        {
        }
		public CachedEntityDescriptor(CachedEntityType entityType)
		{
            // A null entity type is rejected here, because Key, PrimaryTableName and the other
            // forwarding properties all dereference it.
            ValueUtility.AssertNotNullObject("entityType", entityType);
			
            CachedEntityType = entityType;
		}

        public CachedEntityType CachedEntityType
        {
            get
            {
                return _cachedEntityType;
            }
            set
            {
                _cachedEntityType = value;
            }
        }

        public bool IsMarkedForRefresh
        {
            get
            {
                // A version of 0 forces a refresh even when the flag is cleared. For example, flag
                // false and version 0 gives true, while flag false and version 7 gives false.
                return (_isMarkedForRefresh || _tableCacheVersion == 0);
            }
            set
            {
                _isMarkedForRefresh = value;
            }
        }

        public int TableCacheVersion
        {
            get
            {
                return _tableCacheVersion;
            }
            set
            {
                _tableCacheVersion = value;
            }
        }

        private static object _descriptorsLocksMapLock = new object();
        /// <summary>
        /// Static and shared by all descriptors, and entries are only ever added, so each table
        /// name keeps its lock object for the life of the process.
        /// </summary>
        private static Dictionary<string, object> _descriptorsLocksMap = new Dictionary<string, object>();

        public object Lock
        {
            get
            {
                // The lock object is resolved on first use and kept, so a later change to
                // CachedEntityType does not move this descriptor to another table's lock.
                if (_lock == null)
                {
                    bool lockTaken = false;
                    
                    try
                    {
                        // The ref lockTaken form lets the finally block release the monitor only
                        // if it was actually acquired.
                        System.Threading.Monitor.Enter(_descriptorsLocksMapLock, ref lockTaken);

                        // Checked again inside the monitor because another thread may have filled
                        // _lock while this one was waiting.
                        if (_lock == null)
                        {
                            // PrimaryTableName is the dictionary key, so a null table name makes
                            // this call throw.
                            if(! _descriptorsLocksMap.ContainsKey(PrimaryTableName))
                            {
                                _descriptorsLocksMap.Add(PrimaryTableName, new object());
                            }

                            _lock = _descriptorsLocksMap[PrimaryTableName];
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(_descriptorsLocksMapLock);
                        }
                    }
                }

                return _lock;
            }
        }

        public object RetrieverObject
        {
            get
            {
                return _retrieverObject;
            }
            set
            {
                _retrieverObject = value;
            }
        }

        public MethodInfo RetrieverMethod
        {
            get
            {
                return _retrieverMethod;
            }
            set
            {
                _retrieverMethod = value;
            }
        }

        // Forwarded below methods for easier usage
        public string Key
        {
            get
            {
                return CachedEntityType.CacheKey;
            }
        }
        public bool IsSynchronizable
        {
            get
            {
                return CachedEntityType.IsSynchronizable;
            }
        }
        public string PrimaryTableName
        {
            get
            {
                return CachedEntityType.PrimaryTableName;
            }
        }
        public Type ServiceFactoryType
        {
            get
            {
                return CachedEntityType.ServiceFactoryType;
            }
        }
        public string ServiceMethodName
        {
            get
            {
                return CachedEntityType.ServiceMethodName;
            }
        }
        public string SortPropertyName
        {
            get
            {
                return CachedEntityType.SortPropertyName;
            }
        }
        public ListSortDirection SortDirection
        {
            get
            {
                return CachedEntityType.SortDirection;
            }
        }
	}
}
