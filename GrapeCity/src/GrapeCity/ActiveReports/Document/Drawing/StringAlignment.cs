/*
 * String alignment along an axis: Near, Center or Far.
 */
namespace GrapeCity.ActiveReports.Document.Drawing;

public enum StringAlignment
{
	Near,
	Center,
	Far
}
