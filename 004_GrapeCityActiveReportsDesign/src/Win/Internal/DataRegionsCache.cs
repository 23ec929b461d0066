using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Caches report item descriptors of data regions to let them be reused.
    /// This cache object uses <see cref="_cache"/> dictionary, which allows to cache items grouped by the data source name. 
    /// <see cref="DataSourceCacheEntry"/> object consists of <see cref="DataSourceCacheEntry.DataSetName"/> and map (<see cref="DataSourceCacheEntry.AIDataRegionsDescriptors"/>),
    /// where key is the data set name and value is cached <see cref="DataRegionDescriptors"/> object.
    /// <see cref="DataRegionDescriptors"/> object holds cached collections of <see cref="ReportItemDescriptor"/>
    /// by <see cref="DataRegionBuilderType"/> and collection of <see cref="string"/> <c>Fields</c>.
    /// </summary>
    internal sealed class DataRegionsCache : AiDataRegionsCache
    {
        public DataRegionsCache()
        {
            _cache = new Dictionary<string, DataSourceCacheEntry>();
        }

        private Dictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>> CreateDataRegionsMap(
            DataRegionBuilderType dataRegionBuilderType, IEnumerable<ReportItemDescriptor> descriptor)
        {
            return new Dictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>>()
            {
                { dataRegionBuilderType, descriptor }
            };
        }

        public void AddOrUpdate(string dataSetName, string dataSourceName,
            IEnumerable<ReportItemDescriptor> descriptor, IEnumerable<string> fields)
        {
            // Empty or null descriptor sets are never cached, so Get never returns an empty
            // collection that was stored here.
            if (descriptor == null || !descriptor.Any())
            {
                return;
            }

            // The builder type key comes from the first descriptor only; all descriptors in one
            // call are filed under that type.
            DataRegionBuilderType dataRegionBuilderType = ReportItemTypeResolver.GetReportItemType(descriptor.FirstOrDefault()?.ReportItem);
            DataSourceCacheEntry cacheItem = this.GetDataSourceMap(dataSourceName);
            // cache item is already exist
            if (cacheItem != null)
            {
                if (cacheItem.AIDataRegionsDescriptors.TryGetValue(dataSetName, out DataRegionDescriptors itemDescriptionCollection))
                {
                    // update the existing one
                    itemDescriptionCollection.Fields = fields;
                    itemDescriptionCollection.DescriptorMap[dataRegionBuilderType] = descriptor;
                }
                // inner report item map is not reflected to dictionary by dataSetName
                else
                {
                    // create and append new inner dictionary with descriptor and name
                    IDictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>> map = CreateDataRegionsMap(dataRegionBuilderType, descriptor);
                    // if dataSetname is already exists - update value.
                    if (cacheItem.AIDataRegionsDescriptors.ContainsKey(dataSetName))
                    {
                        // The lookup above just failed for this key, so this branch does not run
                        // while the key is absent.
                        cacheItem.AIDataRegionsDescriptors[dataSetName].DescriptorMap = map;
                    }
                    // if a new one - add new cache item by dataSetName
                    else
                    {
                        cacheItem.AIDataRegionsDescriptors.Add(dataSetName, new DataRegionDescriptors(fields)
                        {
                            DescriptorMap = map
                        });
                    }
                }
            }
            else
            {
                // create new cache item
                DataSourceCacheEntry reportsCacheItem = new DataSourceCacheEntry(dataSetName, dataSourceName);
                IDictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>> map = CreateDataRegionsMap(dataRegionBuilderType, descriptor);
                reportsCacheItem.AIDataRegionsDescriptors.Add(dataSetName, 
                    new DataRegionDescriptors(fields)
                    {
                        DescriptorMap = map
                    });
                // Keyed by data source name; an existing entry under this name is replaced.
                this.SetCacheItem(reportsCacheItem, dataSourceName);
            }
        }

        private void SetCacheItem(DataSourceCacheEntry cacheItem, string dataSourceName)
        {
            _cache[dataSourceName] = cacheItem;
        }

        /// <summary>
        /// Returns null when the data source, data set or builder type is missing, never an empty
        /// collection.
        /// </summary>
        public IEnumerable<ReportItemDescriptor> Get(string dataSetName, string dataSourceName, DataRegionBuilderType dataRegionBuilderType)
        {
            DataSourceCacheEntry cache = this.GetDataSourceMap(dataSourceName);
            if (cache == null)
            {
                return null;
            }
            if (!cache.AIDataRegionsDescriptors.TryGetValue(dataSetName, out DataRegionDescriptors descriptorHolder))
            {
                return null;
            }
            if (!descriptorHolder.DescriptorMap.TryGetValue(dataRegionBuilderType, out IEnumerable<ReportItemDescriptor> descriptor))
            {
                return null;
            }
            else
            {
                return descriptor;
            }
        }

        private DataSourceCacheEntry GetDataSourceMap(string dataSourceName)
        {
            if (!_cache.TryGetValue(dataSourceName, out DataSourceCacheEntry cache))
            {
                return null;
            }
            return cache;
        }

        public void Remove(string dataSetName, string dataSourceName, DataRegionBuilderType? dataRegionBuilderType = default)
        {
            DataSourceCacheEntry cache = this.GetDataSourceMap(dataSourceName);
            if (cache == null)
            {
                return;
            }
            if (!cache.AIDataRegionsDescriptors.TryGetValue(dataSetName, out DataRegionDescriptors item))
            {
                return;
            }

            // With a builder type, only that layout is dropped; the data set entry goes too once
            // its map is empty, and without a type it is dropped outright.
            if (dataRegionBuilderType != null)
            {
                _ = item.DescriptorMap.Remove((DataRegionBuilderType)dataRegionBuilderType);
            }
            // if without dataRegionType OR if dictionary by DataRegionType is empty
            if (!item.DescriptorMap.Any() || dataRegionBuilderType == null)
            {
                _ = cache.AIDataRegionsDescriptors.Remove(dataSetName);
            }

            // if report doesn't contains any dataSets, remove
            if (!cache.AIDataRegionsDescriptors.Any())
            {
                _ = _cache.Remove(dataSourceName);
            }
        }

        public void Remove(string dataSourceName)
        {
            DataSourceCacheEntry cache = this.GetDataSourceMap(dataSourceName);
            if (cache == null)
            {
                return;
            }

            _ = _cache.Remove(dataSourceName);
        }

        public void Clear()
        {
            _cache.Clear();
        }

        public bool IsEmpty()
        {
            return _cache.Count <= 0;
        }

        /// <summary>
        /// Checks if current dataset name is stored in cache
        /// </summary>
        /// <param name="dataSetName"></param>
        /// <param name="dataSourceName"></param>
        /// <returns></returns>
        public bool Contains(string dataSetName, string dataSourceName)
        {
            DataSourceCacheEntry cacheItem = this.GetDataSourceMap(dataSourceName);
            if (cacheItem == null)
            {
                return false;
            }

            if (!cacheItem.AIDataRegionsDescriptors.TryGetValue(dataSetName, out DataRegionDescriptors cachedDataSet))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears cache dataset by datasource name except dataset names passed
        /// </summary>
        /// <param name="dataSourceName"></param>
        /// <param name="dataSetNames"></param>
        public void ClearExcept(string dataSourceName, IReadOnlyCollection<string> dataSetNames)
        {
            // A null list keeps everything; an empty list removes every data set of the source.
            if (dataSetNames == null)
            {
                return;
            }

            DataSourceCacheEntry cacheItem = this.GetDataSourceMap(dataSourceName);
            if (cacheItem == null)
            {
                // When the source is not cached at all, every source is dropped.
                _cache.Clear();
                return;
            }
            // Keys are copied with ToList because removing from a dictionary while enumerating it
            // throws.
            foreach (string key in cacheItem.AIDataRegionsDescriptors.Keys.ToList())
            {
                if (!dataSetNames.Contains(key))
                {
                    cacheItem.AIDataRegionsDescriptors.Remove(key);
                }
            }
            // All other data sources are discarded, so afterwards the cache holds at most this one
            // source.
            _cache.Clear();
            // set clean cash item
            SetCacheItem(cacheItem, dataSourceName);
        }

        /// <summary>
        /// Checks if current dataset name and fields are stored in cache
        /// </summary>
        /// <param name="dataSetName"></param>
        /// <param name="dataSourceName"></param>
        /// <param name="fieldNames"></param>
        /// <returns></returns>
        public bool Contains(string dataSetName, string dataSourceName, IEnumerable<string> fieldNames)
        {
            DataSourceCacheEntry cacheItem = this.GetDataSourceMap(dataSourceName);
            if (cacheItem == null)
            {
                return false;
            }

            if (!cacheItem.AIDataRegionsDescriptors.TryGetValue(dataSetName, out DataRegionDescriptors cachedDataSet))
            {
                return false;
            }

            // Only cached fields are checked: extra new fields still count as a hit, while any
            // cached field missing from fieldNames is a miss.
            foreach (string cachedInnerField in cachedDataSet.Fields)
            {
                if (!fieldNames.Contains(cachedInnerField))
                {
                    return false;
                }
            }
            return true;
        }

        private readonly Dictionary<string, DataSourceCacheEntry> _cache;
    }
}
