/*
 * Declares a check that returns a boolean for whether given credentials hold. The check works for
 * a data source, or for a connection string and provider, using a data source manager and an owner
 * window.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.CredentialsHelper
{
	internal interface IValidateCredentialsService
	{
		bool EnsureCredentialsAreValid(IDataSourceManager schemaProvider, DataSource dataSource, Credentials credentials, IWin32Window owner);

		bool EnsureCredentialsAreValid(IDataSourceManager schemaProvider, string connectionString, string providerName, Credentials credentials, IWin32Window owner);
	}
}
