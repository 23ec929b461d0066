namespace GrapeCity.ActiveReports.Drawing;

/// <summary>
/// Shape of the ends of a stroked line.
/// </summary>
public enum LineCap
{
	Flat,
	Round,
	Square
}
