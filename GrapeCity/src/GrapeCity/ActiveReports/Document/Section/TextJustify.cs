/*
 * Text justification: Auto, Distribute or DistributeAllLines.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum TextJustify
{
	Auto,
	Distribute,
	DistributeAllLines
}
