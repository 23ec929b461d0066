namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Enhanced version of PointColorList.
	/// Used to get style with proper color index and "global" point index within chart area.
	/// </summary>
	internal interface IPointStyleProvider
	{
		/// <summary>
		/// i counts points across the whole chart area, not within one series.
		/// </summary>
		PointStyle GetPointStyle(int i);
	}
}
