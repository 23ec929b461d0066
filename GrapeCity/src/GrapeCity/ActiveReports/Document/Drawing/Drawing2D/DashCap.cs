/*
 * Dash end caps; Round is 2 and Triangle follows as 3, so no member has the value 1.
 */
namespace GrapeCity.ActiveReports.Document.Drawing.Drawing2D;

public enum DashCap
{
	Flat,
	Round = 2,
	Triangle
}
