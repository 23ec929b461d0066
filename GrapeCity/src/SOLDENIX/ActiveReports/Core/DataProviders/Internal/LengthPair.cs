/*
 * Another mutable struct of two ints, laid out like CoordinatePair and RangePair.
 */
namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal struct LengthPair
	{
		public int First;
		public int Second;
	}
}
