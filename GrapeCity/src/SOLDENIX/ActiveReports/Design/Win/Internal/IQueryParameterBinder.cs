/*
 * Brings a data set's parameters in line with the supplied query parameter infos, using the given
 * SQL dialect.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IQueryParameterBinder
	{
		void EnsureParameters(IEnumerable<QueryParameterInfo> parameters, IDataSet dataSet, SqlDialect dialect);
	}
}
