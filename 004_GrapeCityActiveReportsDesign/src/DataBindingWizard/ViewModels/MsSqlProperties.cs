/*
 * Names four SQL Server connection fields, with Server first at zero.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum MsSqlProperties
	{
		Server,
		DataBase,
		User,
		Password
	}
}
