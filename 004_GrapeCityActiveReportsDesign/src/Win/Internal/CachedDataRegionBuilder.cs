/*
 * Returns data-region descriptors from a cache instead of building them. The cache is supplied
 * once at construction, and each request looks up entries by data set name, data source name and
 * region type. A cache miss yields an empty sequence, never null.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using AiDataRegionsCache = global::GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches.IAIDataRegionsCache;
    internal class CachedDataRegionBuilder : DataRegionBuilderBase
    {
        private AiDataRegionsCache _cache;

        public CachedDataRegionBuilder(AiDataRegionsCache aiDataRegionsCache)
        {
            // Construction fails fast here, so later calls can use _cache without checking it.
            _cache = aiDataRegionsCache ?? throw new System.ArgumentNullException(nameof(aiDataRegionsCache));
        }

        public async Task<IEnumerable<ReportItemDescriptor>> BuildDataRegionsAsync(DataRegionBuilderType dataRegionType, DataSetSettings fields, INameCreationService nameCreationService, CancellationToken? cancellationToken = null)
        {
            // A null from the cache becomes an empty sequence, so callers can enumerate the result
            // directly.
            var cachedDataRegion = _cache.Get(fields.DataSetName, fields.DataSourceName, dataRegionType) ?? Enumerable.Empty<ReportItemDescriptor>();
            // The lookup is synchronous, so the awaited task is already complete and the method
            // does not suspend.
            return await Task.FromResult(cachedDataRegion);
        }
    }
}
