/*
 * Returns the PointStyle for the point at a given index.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IPointStyleProvider
	{
		PointStyle GetPointStyle(int i);
	}
}
