/*
 * Declares a cache of generated report item descriptors keyed by data set name and data source
 * name. Lookups and removal can narrow further by data region kind, and membership checks can also
 * take field names.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches
{
	internal interface IAIDataRegionsCache
	{
		IEnumerable<ReportItemDescriptor> Get(string dataSetName, string dataSourceName, DataRegionBuilderType dataRegionBuilderType);

		void Remove(string dataSetName, string dataSourceName, DataRegionBuilderType? dataRegionBuilderType = null);

		/// <summary>
		/// AddOrUpdate takes no data region kind, only the descriptors and a list of field names,
		/// which the field-aware Contains overload takes as well.
		/// </summary>
		void AddOrUpdate(string dataSetName, string dataSourceName, IEnumerable<ReportItemDescriptor> descriptor, IEnumerable<string> fields);

		/// <summary>
		/// ClearExcept is scoped to one data source, and the data set names to keep come as a
		/// read-only collection.
		/// </summary>
		void ClearExcept(string dataSourceName, IReadOnlyCollection<string> dataSetNames);

		bool Contains(string dataSetName, string dataSourceName);

		bool Contains(string dataSetName, string dataSourceName, IEnumerable<string> fieldNames);

		/// <summary>
		/// This overload drops everything for a data source, without naming any data set.
		/// </summary>
		void Remove(string dataSourceName);

		bool IsEmpty();

		void Clear();
	}
}
