/*
 * Single SQLite connection field, DataSource, at value zero.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum SqliteProperties
	{
		DataSource
	}
}
