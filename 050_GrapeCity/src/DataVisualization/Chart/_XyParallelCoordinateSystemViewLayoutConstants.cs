namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// _XyParallelCoordinateSystemViewLayoutConstants.
	/// </summary>
	public class _XyParallelCoordinateSystemViewLayoutConstants
	{
		/// <summary>
		/// _titleGap.
		/// </summary>
		public const double _titleGap = 15;
	}
}
