/*
 * Caches AI-produced report item descriptors in three nested levels: data source name, then data
 * set name, then data region builder type. AddOrUpdate fills these levels from the outside in and
 * creates any that are missing. Get and Contains walk the same path and return null or false at
 * the first missing key. Remove, ClearExcept and Clear prune the levels, and the finer Remove
 * overload also drops a data set or data source once nothing is left under it. The cache is a
 * plain dictionary with no locking.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches
{
    internal sealed class AIDataRegionsCache : IAIDataRegionsCache
    {
        /// <summary>
        /// Outer level, keyed by data source name; each value holds the data set and builder type
        /// levels for that source.
        /// </summary>
        private readonly Dictionary<string, AIDataRegionCacheItem> _cache;
        public AIDataRegionsCache()
        {
            _cache = new Dictionary<string, AIDataRegionCacheItem>();
        }

        /// <summary>
        /// Builds a new type map with a single entry, used when a data set is cached for the first
        /// time.
        /// </summary>
        private Dictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>> CreateDataRegionsMap(
            DataRegionBuilderType dataRegionBuilderType,
            IEnumerable<ReportItemDescriptor> descriptor)
        {
            return new Dictionary<DataRegionBuilderType, IEnumerable<ReportItemDescriptor>>
            {
                { dataRegionBuilderType, descriptor },
            };
        }

        public void AddOrUpdate(string dataSetName,
            string dataSourceName,
            IEnumerable<ReportItemDescriptor> descriptor,
            IEnumerable<string> fields)
        {
            // Null or empty input leaves the cache untouched, so an empty result never replaces a
            // cached one.
            if (descriptor == null || !descriptor.Any())
                return;
            // The builder type comes from the first descriptor only, and every descriptor in the
            // list is stored under that one type.
            var descriptorType = DataRegionBuilderTypeResolver.GetReportItemType(descriptor.FirstOrDefault()?.ReportItem);

            AIDataRegionCacheItem aIDataRegionCacheItem = GetDataSourceMap(dataSourceName);
            if (aIDataRegionCacheItem != null)
            {
                // For a known data set, this replaces its fields and overwrites only this type's
                // entry, so descriptors cached for other builder types are kept.
                if (aIDataRegionCacheItem.AIDataRegionsDescriptors.TryGetValue(dataSetName, out var descriptors))
                {
                    descriptors.Fields = fields;
                    descriptors.DescriptorMap[descriptorType] = descriptor;
                    return;
                }
                else
                {
                    var descriptorByTypeMap = CreateDataRegionsMap(descriptorType, descriptor);
                    if (aIDataRegionCacheItem.AIDataRegionsDescriptors.ContainsKey(dataSetName))
                    {
                        aIDataRegionCacheItem.AIDataRegionsDescriptors[dataSetName].DescriptorMap = descriptorByTypeMap;
                        return;
                    }
                    aIDataRegionCacheItem.AIDataRegionsDescriptors.Add(dataSetName, new AiCacheItem(fields)
                    {
                        DescriptorMap = descriptorByTypeMap
                    });
                }
            }
            else
            {
                // For an unknown data source, this creates its entry with this data set as the
                // only member.
                var cacheItem = new AIDataRegionCacheItem(dataSetName, dataSourceName);
                var descriptorByTypeMap = CreateDataRegionsMap(descriptorType, descriptor);
                cacheItem.AIDataRegionsDescriptors.Add(dataSetName, new AiCacheItem(fields)
                {
                    DescriptorMap = descriptorByTypeMap
                });
                SetCacheItem(cacheItem, dataSourceName);
            }
        }

        private void SetCacheItem(AIDataRegionCacheItem cacheItem, string dataSourceName)
        {
            _cache[dataSourceName] = cacheItem;
        }

        public IEnumerable<ReportItemDescriptor> Get(
            string dataSetName,
            string dataSourceName,
            DataRegionBuilderType dataRegionBuilderType)
        {
            var dataSourceMap = GetDataSourceMap(dataSourceName);
            if (dataSourceMap == null)
                return null;

            if (!dataSourceMap.AIDataRegionsDescriptors.TryGetValue(dataSetName, out var aiCacheItem))
                return null;

            if (!aiCacheItem.DescriptorMap.TryGetValue(dataRegionBuilderType, out var descriptors))
                return null;

            return descriptors;
        }

        private AIDataRegionCacheItem GetDataSourceMap(string dataSourceName)
        {
            // A missing data source gives null, and every caller checks for it before going
            // deeper.
            if (!_cache.TryGetValue(dataSourceName, out var dataSourceMap))
            {
                return null;
            }

            return dataSourceMap;
        }

        public void Remove(string dataSetName, string dataSourceName, DataRegionBuilderType? dataRegionBuilderType = null)
        {
            var dataSourceMap = GetDataSourceMap(dataSourceName);
            if (dataSourceMap == null)
                return;

            if (!dataSourceMap.AIDataRegionsDescriptors.TryGetValue(dataSetName, out var aiCacheItem))
                return;

            // With a type, only that type's descriptors are dropped, and the data set entry also
            // goes once its type map is empty. Without a type, the whole data set is dropped.
            if (dataRegionBuilderType != null)
                aiCacheItem.DescriptorMap.Remove(dataRegionBuilderType.Value);

            if (!aiCacheItem.DescriptorMap.Any() || dataRegionBuilderType == null)
                dataSourceMap.AIDataRegionsDescriptors.Remove(dataSetName);

            // A data source left with no data sets is removed too.
            if (!dataSourceMap.AIDataRegionsDescriptors.Any())
                _cache.Remove(dataSourceName);
        }

        public void Remove(string dataSourceName)
        {
            var dataSourceMap = GetDataSourceMap(dataSourceName);
            if (dataSourceMap == null)
                return;

            _cache.Remove(dataSourceName);
        }

        public void Clear()
        {
            _cache.Clear();
        }

        public bool IsEmpty()
        {
            return _cache.Count <= 0;
        }

        public bool Contains(string dataSetName, string dataSourceName)
        {
            var dataSourceMap = GetDataSourceMap(dataSourceName);
            if (dataSourceMap == null)
                return false;

            if (!dataSourceMap.AIDataRegionsDescriptors.TryGetValue(dataSetName, out var aiCacheItem))
                return false;

            return true;
        }

        public void ClearExcept(string dataSourceName, IReadOnlyCollection<string> dataSetNames)
        {
            if (dataSetNames == null)
                return;

            var dataSourceMap = GetDataSourceMap(dataSourceName);
            if (dataSourceMap == null)
                return;

            // The keys are copied with ToList because entries are removed inside the loop, and
            // changing the dictionary while enumerating its live key collection would throw.
            foreach (var item in dataSourceMap.AIDataRegionsDescriptors.Keys.ToList())
            {
                if (!dataSetNames.Contains(item))
                {
                    dataSourceMap.AIDataRegionsDescriptors.Remove(item);
                }
            }

            // Every other data source is dropped as well, so afterwards the cache holds only this
            // source, trimmed to the listed data sets (possibly none).
            _cache.Clear();
            SetCacheItem(dataSourceMap, dataSourceName);
        }

        public bool Contains(string dataSetName, string dataSourceName, IEnumerable<string> fieldNames)
        {
            var dataSourceMap = GetDataSourceMap(dataSourceName);
            if (dataSourceMap == null)
                return false;

            if (!dataSourceMap.AIDataRegionsDescriptors.TryGetValue(dataSetName, out var aiCacheItem))
                return false;
            // Returns true only if every cached field appears in fieldNames, and extra names there
            // do not matter. For example, cached {A, B} with {A, B, C} gives true, while with {A}
            // it gives false.
            foreach (var field in aiCacheItem.Fields)
            {
                if (!fieldNames.Contains(field))
                    return false;
            }
            return true;
        }
    }
}
