/*
 * Horizontal alignments, with General at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	internal enum ComponentAlignment
	{
		General,

		Left,

		Right,

		Center,

		Justify
	}
}
