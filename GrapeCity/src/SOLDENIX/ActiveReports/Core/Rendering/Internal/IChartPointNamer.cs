/*
 * Maps a chart point index to the object used as its name.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartPointNamer
	{
		object GetPointName(int index);
	}
}
