/*
 * Direction an annotation arrow points.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Document.Section.Annotations;

public enum ArrowDirection
{
	Left,
	Top,
	Right,
	Bottom
}
