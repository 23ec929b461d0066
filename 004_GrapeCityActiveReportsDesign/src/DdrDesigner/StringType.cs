/*
 * Kinds of UI string, from button and menu text to canonical names.
 */
using System.Resources;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	internal enum StringType
	{
		ButtonText,
		ToolTipText,
		MenuText,
		CommandName,
		CanonicalName,
		LocCanonicalName,
	}
}
