/*
 * Exposes a count and a read-only object indexer over data items.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal interface IDataCollection
    {
        int Count { get; }

        object this[int index] { get; }
    }
}
