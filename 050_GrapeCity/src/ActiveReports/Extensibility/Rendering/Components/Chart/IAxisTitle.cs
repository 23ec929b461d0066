/*
 * Axis title: an ITitle plus the orientation of its text along the axis.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IAxisTitle : ITitle
	{
		AxisTextOrientation TextOrientation { get; }
	}
}
