/*
 * Read-only description of one chart axis for renderers: styles for the axis, its title and both
 * grid levels, display switches, tick marks, scale bounds and intervals, label orientation,
 * location, offset and a reference line.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IAxis
	{
		string Name { get; }
		IStyle Style { get; }
		IAxisTitle Title { get; }
		IStyle MajorGridStyle { get; }
		IStyle MinorGridStyle { get; }
		bool Visible { get; }
		bool Interlaced { get; }
		bool Reverse { get; }
		bool Scalar { get; }
		bool LogScale { get; }
		bool Margin { get; }
		bool ShowMajorGridLines { get; }
		bool ShowMinorGridLines { get; }
		string EndCap { get; }
		TickMark MajorTickMarks { get; }
		TickMark MinorTickMarks { get; }
		/// <summary>
		/// Bounds, intervals and CrossAt are nullable, so a consumer must handle a missing value
		/// rather than read it as zero.
		/// </summary>
		double? Min { get; }
		double? Max { get; }
		double? MajorInterval { get; }
		double? MinorInterval { get; }
		double? CrossAt { get; }
		AxisLabelOrientation LabelsTextOrientation { get; }
		AxisLocation Location { get; }
		PageReportModel.Length Offset { get; }
		IReferenceLine ReferenceLine { get; }
	}
}
