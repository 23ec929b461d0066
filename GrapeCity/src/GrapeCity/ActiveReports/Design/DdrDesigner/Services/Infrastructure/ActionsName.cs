/*
 * Designer edit action kinds, from Create at 0 through Rename at 6.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

internal enum ActionsName
{
	Create,
	Delete,
	Edit,
	Set,
	Move,
	Size,
	Rename
}
