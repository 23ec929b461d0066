#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

/// <summary>
/// The border style names that a report item's style takes, as the designer offers them.
/// Written from its callers (declared in no file of the tree).
/// </summary>
internal enum BorderStyle
{
	None,
	Dotted,
	Dashed,
	Solid,
	Double,
	DashDot,
	DashDotDot,
	Groove,
	Ridge,
	Inset,
	WindowInset,
	Outset
}
