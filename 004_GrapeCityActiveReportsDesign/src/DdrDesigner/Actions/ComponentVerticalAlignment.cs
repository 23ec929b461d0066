/*
 * Vertical alignments, with Top at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	internal enum ComponentVerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}
}
