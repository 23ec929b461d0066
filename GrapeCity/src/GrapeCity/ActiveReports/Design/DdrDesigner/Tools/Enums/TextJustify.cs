/*
 * Text justification: Auto, Distribute or DistributeAllLines.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum TextJustify
{
	Auto,
	Distribute,
	DistributeAllLines
}
