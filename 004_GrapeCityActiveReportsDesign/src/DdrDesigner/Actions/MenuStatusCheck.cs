/*
 * Returns a menu command's CommandState for the given integer cookie.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	internal delegate CommandState MenuStatusCheck(int cookie);
}
