/*
 * Keeps the AI data-regions cache in step with data-set changes. Entries are dropped only while
 * caching is off, and they are stored after a successful build under the data-set name and
 * data-source name.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using AiDataRegionsCache = global::GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches.IAIDataRegionsCache;
	internal static class CacheHelper
	{
		/// <summary>
		/// Empties the whole cache, but only when caching is off. A null cache or useCache set to
		/// true leaves it untouched.
		/// </summary>
		internal static void ClearCache(AiDataRegionsCache cache, bool useCache)
		{
			if (cache == null || useCache)
			{
				return;
			}

			cache.Clear();
		}

		/// <summary>
		/// Drops the Table, Tablix and Chart entries for one data-set and data-source pair. Nothing
		/// happens when the cache is null or already empty, or when caching is on.
		/// </summary>
		internal static void ClearCache(AiDataRegionsCache cache, DataSetSettings schemaFields, bool useCache)
		{
			if (cache == null || useCache || cache.IsEmpty())
			{
				return;
			}

			cache.Remove(schemaFields.DataSetName, schemaFields.DataSourceName, DataRegionBuilderType.Table);
			cache.Remove(schemaFields.DataSetName, schemaFields.DataSourceName, DataRegionBuilderType.Tablix);
			cache.Remove(schemaFields.DataSetName, schemaFields.DataSourceName, DataRegionBuilderType.Chart);
		}

		/// <summary>
		/// Stores the built report items together with the data set's source field names. Input is
		/// ignored without error unless the result succeeded and both the data-set and data-source
		/// names are non-blank.
		/// </summary>
		internal static void UpdateCache(BaseResult dataRegionsResult, DataSetSettings fields, AiDataRegionsCache cache)
		{
			if (cache == null || fields == null || dataRegionsResult == null || string.IsNullOrWhiteSpace(fields.DataSetName) || string.IsNullOrWhiteSpace(fields.DataSourceName) || dataRegionsResult.ResultType != ResultType.Succeed)
			{
				return;
			}

			cache.AddOrUpdate(fields.DataSetName, fields.DataSourceName, dataRegionsResult.ReportItems, fields.Fields.Select(x => x.SourceFieldName));
		}
	}
}
