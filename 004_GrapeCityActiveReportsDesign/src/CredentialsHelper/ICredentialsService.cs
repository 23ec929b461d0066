/*
 * Declares one entry point that resolves credentials for a data source, or for a raw connection
 * string with its provider and credentials mode. It takes a prompt owner and a data source
 * manager.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.CredentialsHelper
{
	internal interface ICredentialsService
	{
		Credentials? ResolveCredentials(DataSource dataSource, IWin32Window owner, IDataSourceManager schemaProvider);

		Credentials? ResolveCredentials(
			string connectionString,
			string providerName,
			GrapeCity.ActiveReports.Data.CredentialsMode credentialsMode,
			IWin32Window owner,
			IDataSourceManager schemaProvider);
	}
}
