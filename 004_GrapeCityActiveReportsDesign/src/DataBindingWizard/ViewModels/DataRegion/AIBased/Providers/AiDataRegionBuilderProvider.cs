/*
 * Chooses the builder for AI data regions. When a usable cache entry exists it returns a
 * cache-based builder; otherwise it returns a generating AiDataRegionsBuilder, whose results are
 * normalized and handed to a cache callback.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.Behavior;
using GrapeCity.ActiveReports.Design.AI.Reporting;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.Providers
{
    internal static class AiDataRegionBuilderProvider
    {
        internal static IAIDataRegionsBuilder GetAiDataRegionsBuilder(bool useCache, IAIDataRegionsCache cache, FieldsSettingsModel schemaFields, Action<BaseResult, FieldsSettingsModel, IAIDataRegionsCache> updatedCacheAction, IDataRegionSizeCalculator sizeCalculator = null)
        {
            if (schemaFields == null)
            {
                throw new ArgumentException(nameof(schemaFields));
            }

            // The cache is used only when caching is on, a cache exists, it is not empty, and it
            // holds an entry for this data set name and data source name.
            if (useCache && cache != null && !cache.IsEmpty() && cache.Contains(schemaFields.DataSetName, schemaFields.DataSourceName))
            {
                return new CacheBasedAIDataRegionsBuilder(cache);
            }

            var builder = new AiDataRegionsBuilder(sizeCalculator);
            if (updatedCacheAction != null)
            {
                // Row sizes are normalized before the callback runs, so the cached items carry the
                // normalized sizes. The callback gets the event's fields and the captured cache,
                // which may be null.
                builder.DataRegionGenerated += (result, schemaFields) =>
                {
                    if (sizeCalculator != null)
                    {
                        foreach (var item in result.ReportItems)
                        {
                            sizeCalculator.NormalizeRowSizes(item.ReportItem);
                        }
                    }
                    updatedCacheAction(result, schemaFields, cache);
                };
            }

            return builder;
        }
    }
}
