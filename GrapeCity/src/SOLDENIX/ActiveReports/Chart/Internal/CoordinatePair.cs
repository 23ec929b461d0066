/*
 * A mutable value type holding two ints and no behaviour, so each copy of it is independent.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal struct CoordinatePair
	{
		public int First;
		public int Second;
	}
}
