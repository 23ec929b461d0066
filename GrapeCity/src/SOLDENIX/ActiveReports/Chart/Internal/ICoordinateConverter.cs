/*
 * Computes a minimum and a maximum for an IGridSource and returns both through out parameters.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface ICoordinateConverter
	{
		void Convert(IGridSource source, out double minimum, out double maximum);
	}
}
