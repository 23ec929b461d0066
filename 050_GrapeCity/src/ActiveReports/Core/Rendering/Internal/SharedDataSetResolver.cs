using System;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Builds a runnable data set from a report data set that refers to a shared data set
    /// definition.
    /// </summary>
    internal class SharedDataSetResolver
    {
        /// <summary>
        /// Name and fields come only from the report data set; fields of the shared definition are
        /// not copied. Each sensitivity setting uses the report value unless it is Auto, and
        /// collation unless it is null or empty. The query source, type and text always come from
        /// the shared definition. The nested Query initializer sets members on the Query object the
        /// new DataSet already holds rather than creating one.
        /// </summary>
        private static PageReportModel.IDataSet MergeDataSet(PageReportModel.IDataSet dataSet, PageReportModel.IDataSet sharedDataSet)
        {
            var result = new PageReportModel.DataSet
            {
                Name = dataSet.Name,
                CaseSensitivity = dataSet.CaseSensitivity != PageReportModel.CaseSensitivity.Auto ? dataSet.CaseSensitivity : sharedDataSet.CaseSensitivity,
                Collation = !string.IsNullOrEmpty(dataSet.Collation) ? dataSet.Collation : sharedDataSet.Collation,
                KanatypeSensitivity = dataSet.KanatypeSensitivity != PageReportModel.KanatypeSensitivity.Auto ? dataSet.KanatypeSensitivity : sharedDataSet.KanatypeSensitivity,
                WidthSensitivity = dataSet.WidthSensitivity != PageReportModel.WidthSensitivity.Auto ? dataSet.WidthSensitivity : sharedDataSet.WidthSensitivity,
                AccentSensitivity = dataSet.AccentSensitivity != PageReportModel.AccentSensitivity.Auto ? dataSet.AccentSensitivity : sharedDataSet.AccentSensitivity,
                Query =
                {
                    DataSourceName = sharedDataSet.Query.DataSourceName,
                    CommandType = sharedDataSet.Query.CommandType,
                    CommandText = sharedDataSet.Query.CommandText
                }
            };
            // Parameters are taken from the report's shared data set reference, not from the
            // shared definition.
            foreach (var parameter in dataSet.SharedDataSet.QueryParameters.Cast<PageReportModel.QueryParameter>())
            {
                result.Query.QueryParameters.Add(parameter);
            }
            // Shared filters come first, then the report's own filters.
            result.Filters.AddRange(sharedDataSet.Filters.Concat(dataSet.Filters));
            foreach (var field in dataSet.Fields)
            {
                result.Fields.Add(field);
            }
            return result;
        }
        /// <summary>
        /// Throws ArgumentException when there is no shared data set reference or the reference is
        /// null or empty.
        /// </summary>
        public static PageReportModel.IDataSet ResolveSharedDataSet(PageReportModel.IDataSet originalDataSet, ResourceLocator resourceLocator)
        {
            if (originalDataSet.SharedDataSet == null || string.IsNullOrEmpty(originalDataSet.SharedDataSet.SharedDataSetReference))
			{
				throw new ArgumentException("Unable to resolve shared data set reference");
			}

            var sharedDataSet = LoadHelper.LoadDataSet(resourceLocator, originalDataSet.SharedDataSet.SharedDataSetReference);
            return MergeDataSet(originalDataSet, sharedDataSet);
        }

    }
}
