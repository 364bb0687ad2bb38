/*
 * Collects descriptors keyed by each descriptor's CacheKey, and lets callers add one straight from
 * an entity type.
 */
using System.Collections.Generic;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal sealed class CachedEntityDescriptorDictionary : Dictionary<string, CachedEntityDescriptor>
    {
		public CachedEntityDescriptorDictionary() 
		{
		}

        public void Add(CachedEntityDescriptor dataCacheDescriptor)
        {
            // A null descriptor is skipped silently instead of throwing.
            if (dataCacheDescriptor == null)
            {
                return;
            }

            // The base Dictionary Add throws if a descriptor with the same key is already present.
            Add(dataCacheDescriptor.Key, dataCacheDescriptor);
        }

        /// <summary>
        /// To add new CachedEntityDescriptor using entityType instead the actual object
        /// </summary>
        /// <param name="entityType"></param>
        public CachedEntityDescriptor Add(CachedEntityType entityType)
        {
            CachedEntityDescriptor descriptor = new CachedEntityDescriptor(entityType);
            Add(descriptor);
            // The new descriptor is returned so the caller can set its retriever object, retriever
            // method and version.
            return descriptor;
        }
	}
}
