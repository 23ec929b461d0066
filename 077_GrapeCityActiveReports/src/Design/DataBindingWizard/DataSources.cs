/*
 * Data source kinds for the binding wizard, with explicit values 0 to 10.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
	internal enum DataSources
	{
		MSSQLServer = 0,
		MySQL = 1,
		PostgreSQL = 2,
		SQLite = 3,
		Json = 4,
		XML = 5,
		CSV = 6,
		XLS = 7,
		JsonAPI = 8,
		Object = 9,
		Custom = 10
	}
}
