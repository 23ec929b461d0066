/*
 * Delegate that builds an IDbCommand for a data set; the data source and parameter array default
 * to null when a caller leaves them out.
 */
using System.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal delegate IDbCommand DataSetCommandFactory(IDataSet dataSet, DataSource dataSource = null, DataParameter[] parameters = null);
}
