/*
 * Contract that returns a category label text for a point index and a group level.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICategoryLabelFormatter
	{
		string GetLabel(int pointIndex, int groupLevel);

		int LevelCount
		{
			get;
		}

		string Format
		{
			get;
		}
	}
}
