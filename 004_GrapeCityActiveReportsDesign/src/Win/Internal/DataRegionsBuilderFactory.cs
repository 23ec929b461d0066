/*
 * Picks the data region builder for a dataset. It returns a cache-backed builder when caching is
 * enabled and the cache already holds regions for the dataset and data source name pair; otherwise
 * it returns a service builder that calls the API. For the API builder, an optional callback is
 * attached to its DataRegionGenerated event, so each result can have its row sizes normalized and
 * then be passed on for caching.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ComponentSizeCalculator = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders.IDataRegionSizeCalculator;
    using AiDataRegionsCache = global::GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches.IAIDataRegionsCache;
    /// <summary>
    /// Factory class responsible for creating instances of DataRegionBuilderBase
    /// </summary>
    internal static class DataRegionsBuilderFactory
    {
        internal static DataRegionBuilderBase GetAiDataRegionsBuilder(bool useCache, 
            AiDataRegionsCache cache,
            DataSetSettings schemaFields,
            Action<BaseResult, DataSetSettings, AiDataRegionsCache> updatedCacheAction, 
            ComponentSizeCalculator sizeCalculator = null)
        {
            if (schemaFields == null)
                throw new ArgumentException(nameof(schemaFields));

            //Cache already contains regions related to this Dataset - no need to recall API 
            if (useCache && cache is not null && !cache.IsEmpty() && cache.Contains(schemaFields.DataSetName, schemaFields.DataSourceName))
                return new CachedDataRegionBuilder(cache);

            //"New" Dataset - invoking the API for data regions template.
            DataRegionBuilderService builder = new DataRegionBuilderService(sizeCalculator);
            // With no callback, nothing subscribes to the event, so generated results are neither
            // normalized here nor handed on.
            if (updatedCacheAction != null)
            {
                builder.DataRegionGenerated += (result, schemaFields) =>
                {
                    // Normalization runs before the callback, so the callback receives the
                    // adjusted row sizes.
                    if (sizeCalculator != null)
                    {
                        foreach (var descriptor in result.ReportItems)
                        {
                            sizeCalculator.NormalizeRowSizes(descriptor.ReportItem);
                        }
                    }

                    // Here schemaFields is the event's own argument, not the method parameter. The
                    // cache is passed on as given and may be null.
                    updatedCacheAction(result, schemaFields, cache);
                };
            }
            return builder;
        }
    }
}
