/*
 * Group list bar look: Office or VisualStudio.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox;

internal enum GroupListbarStyle
{
	Office,
	VisualStudio
}
