/*
 * Exposes indexed double values with per-index empty and null checks, a generation counter and a
 * date-time flag.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IDataProvider
	{
		int DataGeneration { get; }
		int Count { get; }
		double this[int index] { get; }
		bool IsEmpty(int index);
		bool IsNull(int index);
		bool IsDateTime { get; }
	}
}
