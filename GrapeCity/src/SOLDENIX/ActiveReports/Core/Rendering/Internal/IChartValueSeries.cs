/*
 * Read-only, indexed series of chart doubles with a per-index empty check, a date-time flag and a
 * data generation number.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartValueSeries
	{
		int DataGeneration { get; }

		int Count { get; }

		double this[int index] { get; }

		bool IsEmpty(int index);

		bool IsDateTime { get; }
	}
}
