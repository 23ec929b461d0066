/*
 * Keeps a cache of AI data region results in step with the wizard, with entries keyed by dataset
 * name and data source name. Both ClearCache overloads do nothing when the cache is missing or
 * useCache is true; one empties the whole cache and the other removes a single pair.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.Behavior
{
    internal static class CacheBehavior
    {
        /// <summary>
        /// Drops every entry, whatever dataset it belongs to.
        /// </summary>
        internal static void ClearCache(IAIDataRegionsCache cache, bool useCache)
        {
            if ((cache == null) || useCache)
            {
                return;
            }

            cache.Clear();
        }

        internal static void ClearCache(IAIDataRegionsCache cache, FieldsSettingsModel schemaFields, bool useCache)
        {
            // The entries of every builder type for this dataset and data source are removed;
            // entries for other datasets stay.
            if ((cache == null) || useCache || cache.IsEmpty())
            {
                return;
            }

            cache.Remove(schemaFields.DataSetName, schemaFields.DataSourceName);
        }

        /// <summary>
        /// Stores only successful results that have both names present, together with the source
        /// field names of the fields in use.
        /// </summary>
        internal static void UpdateCache(BaseResult dataRegionsResult, FieldsSettingsModel fields, IAIDataRegionsCache cache)
        {

            if ((cache == null) || (fields == null) || (dataRegionsResult == null)
                || String.IsNullOrWhiteSpace(fields.DataSetName) || String.IsNullOrWhiteSpace(fields.DataSourceName)
                || dataRegionsResult.ResultType != ResultType.Success)
            {
                return;
            }

            cache.AddOrUpdate(fields.DataSetName, fields.DataSourceName, dataRegionsResult.ReportItems
                , fields.Fields.Select(x => x.SourceFieldName));
        }
    }
}
