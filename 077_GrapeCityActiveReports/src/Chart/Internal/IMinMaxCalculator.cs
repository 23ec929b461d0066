/*
 * Computes the minimum and maximum values of an IDataProvider, returning both through out
 * parameters.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IMinMaxCalculator
	{
		void CalcMinMaxValue(IDataProvider dataProvider, out double minValue, out double maxValue);
	}
}
