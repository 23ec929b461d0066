/*
 * Declares a credentials store keyed either by data source or by connection string. It offers
 * lookups that can return nothing, writes, removal per data source and a full clear.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.CredentialsHelper
{
	internal interface ICredentialsCacheService
	{
		Credentials? GetCredentials(DataSource dataSource);

		Credentials? GetCredentials(string connectionString);

		void SetCredentials(DataSource dataSource, Credentials credentials);

		void SetCredentials(string connectionString, Credentials credentials);

		void ClearCredentials(DataSource dataSource);

		void ClearCredentials(DbDataSource dataSource);

		void Clear();
	}
}
