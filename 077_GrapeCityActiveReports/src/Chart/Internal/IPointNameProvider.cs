/*
 * Returns a name object for the point with the given number.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IPointNameProvider
	{
		object GetPointName(int pointNo);
	}
}
