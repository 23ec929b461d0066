/*
 * A mutable value type holding two ints, with the same shape as CoordinatePair.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal struct RangePair
	{
		public int First;
		public int Second;
	}
}
