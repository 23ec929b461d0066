/*
 * Eleven data source kinds, from MSSQLServer at zero to Custom at ten.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
	internal enum DataSources
	{
		MSSQLServer,

		MySQL,

		PostgreSQL,

		SQLite,

		Json,

		XML,

		CSV,

		XLS,

		JsonAPI,

		Object,

		Custom,
	}
}
