/*
 * Looks up a shared data source by name through the resource locator and returns its connection
 * properties, or null when the name is null or empty or nothing loads.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class SharedDataSourceHelper
    {
        internal static ConnectionProperties GetSharedDataSourceConnectionProperties(ResourceLocator resourceLocator, string queryDataSourceName)
        {
            if (string.IsNullOrEmpty(queryDataSourceName))
                return null;

            var sharedDataSource = DataSourceTools.LoadSharedDataSource(resourceLocator, queryDataSourceName);
            if (sharedDataSource == null)
                return null;

            return sharedDataSource.ConnectionProperties;
        }
    }
}
