/*
 * Returns chart labels by level and index, with a shared format string.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartLabelProvider
	{
		string GetLabel(int level, int index);

		int LevelCount { get; }

		string Format { get; }
	}
}
