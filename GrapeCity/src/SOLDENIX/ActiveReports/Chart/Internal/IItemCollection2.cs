/*
 * A minimal read-only collection of object items with an int count and indexer.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IItemCollection2
	{
		int Count { get; }
		object this[int index] { get; }
	}
}
