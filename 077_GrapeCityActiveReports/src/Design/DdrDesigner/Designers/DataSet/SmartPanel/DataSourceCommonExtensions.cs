/*
 * Resolves the effective connection properties of a report data source: when it references a
 * shared data source they are loaded from that reference through the resource locator, otherwise
 * its own embedded properties are returned.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal static class DataSourceCommonExtensions
	{
		internal static ConnectionProperties GetConnectionProperties(this DataSource dataSource, ResourceLocator resourceLocator)
		{
			if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
			{
				return SharedDataSourceHelper.GetSharedDataSourceConnectionProperties(resourceLocator, dataSource.DataSourceReference);
			}
			return dataSource.ConnectionProperties;
		}
	}
}
