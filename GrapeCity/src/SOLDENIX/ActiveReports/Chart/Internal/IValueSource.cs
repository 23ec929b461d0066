/*
 * Returns an object value for an integer index.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IValueSource
	{
		object GetValue(int index);
	}
}
