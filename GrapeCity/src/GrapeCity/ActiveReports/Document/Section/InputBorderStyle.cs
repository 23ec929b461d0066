/*
 * Border style of an input field: None, Solid, Dashed or Inset.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum InputBorderStyle
{
	None,
	Solid,
	Dashed,
	Inset
}
