/*
 * Builds a name-based data set lookup for a report, returning the resolved shared data set
 * whenever an entry refers to one.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Linq;
    using GrapeCity.ActiveReports.PageReportModel;

    internal static class DataSetResolverExtensions
    {
        public static Func<string, IDataSet> CreateGetDataSetFn(this Report report, ResourceLocator resourceLocator)
        {
            // Built once, so data set names must be unique, since ToDictionary throws on duplicate
            // keys.
            var dataSets = report.DataSets.ToDictionary(ds => ds.Name, ds => ds);
            return (dataSetName) =>
            {
                if (!dataSets.TryGetValue(dataSetName, out var dataSet))
                    return null;
                return dataSet.SharedDataSet != null ? dataSet.ResolveSharedDataSet(resourceLocator) : dataSet;
            };
        }
    }
}
