/*
 * Serves data regions from a cache instead of building them. BuildDataRegionsAsync looks up an
 * entry by data set name, data source name and region type. It returns that entry, or an empty
 * sequence when nothing is cached. The name service and cancellation token are accepted to match
 * the builder interface but are not used, and the work completes synchronously inside an already
 * finished task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
    internal class CacheBasedAIDataRegionsBuilder : IAIDataRegionsBuilder
    {
        IAIDataRegionsCache _cache;

        public CacheBasedAIDataRegionsBuilder(IAIDataRegionsCache aiDataRegionsCache)
        {
            // The cache is required; passing null throws when the builder is constructed.
            this._cache = aiDataRegionsCache ?? throw new ArgumentNullException(nameof(aiDataRegionsCache));
        }

        public async Task<IEnumerable<GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor>> BuildDataRegionsAsync(GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType dataRegionType, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table.FieldsSettingsModel fields, GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services.INameCreationService nameCreationService, CancellationToken? cancellationToken = null)
        {
            var reportItem = _cache.Get(fields.DataSetName, fields.DataSourceName, dataRegionType);

            // A cache miss yields an empty sequence, never null, so callers can enumerate the
            // result without checking it.
            if (reportItem == null)
            {
                return await Task.FromResult(Enumerable.Empty<GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor>());
            }

            return await Task.FromResult(reportItem);
        }       
    }
}
