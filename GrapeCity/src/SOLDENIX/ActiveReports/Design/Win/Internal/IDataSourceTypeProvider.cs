/*
 * Returns the sequence of available data source types.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IDataSourceTypeProvider
	{
		IEnumerable<DataSourceType> GetDataSourceTypes();
	}
}
