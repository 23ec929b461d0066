/*
 * Kinds of design action on an item, from None at 0 to ApplyParameters.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal enum DesignActionType
{
	None,
	Bookmark,
	Hyperlink,
	Drillthrough,
	Slice,
	ApplyParameters
}
