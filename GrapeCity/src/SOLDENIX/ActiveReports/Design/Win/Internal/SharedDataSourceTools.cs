/*
 * Returns the connection properties of the shared data source that a data set locator names,
 * loading it through the given resource locator. Returns null when the locator is null or empty,
 * or when loading gives no data source.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SharedDataSourceTools
	{
		internal static ConnectionProperties GetSharedDataSourceConnectionProperties(ResourceLocator resourceLocator, string dataSetLocator)
		{
			if (string.IsNullOrEmpty(dataSetLocator))
			{
				return null;
			}
			GrapeCity.ActiveReports.PageReportModel.DataSource dataSource = DataSourceTools.LoadSharedDataSource(resourceLocator, dataSetLocator);
			if (dataSource == null)
			{
				return null;
			}
			return dataSource.ConnectionProperties;
		}
	}
}
