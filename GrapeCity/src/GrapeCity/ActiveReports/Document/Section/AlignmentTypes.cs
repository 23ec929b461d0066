/*
 * Alignment along an axis: Near, Center or Far.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum AlignmentTypes
{
	Near,
	Center,
	Far
}
