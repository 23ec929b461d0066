/*
 * Page orientation: Default is -1, Portrait is 1 and Landscape is 2, so 0 has no name.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum PageOrientation
{
	Default = -1,
	Portrait = 1,
	Landscape
}
