/*
 * Vertical text alignment: Top, Middle or Bottom.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum VerticalTextAlignment
{
	Top,
	Middle,
	Bottom
}
