/*
 * Per-point style: fill, background, stroke, stroke width, dash and opacities, followed by
 * matching symbol settings and corner radii.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public interface IDataPointStyleOption : IOption
	{
		double? opacity { get; set; }
		double? strokeOpacity { get; set; }
		IColorOption fill { get; set; }
		IColorOption backgroundColor { get; set; }
		IColorOption stroke { get; set; }
		IStrokeWidthOption strokeWidth { get; set; }
		string strokeDasharray { get; set; }
		string symbolShape { get; set; }
		double? symbolOpacity { get; set; }
		double? symbolStrokeOpacity { get; set; }
		IColorOption symbolFill { get; set; }
		IColorOption symbolStroke { get; set; }
		/// <summary>
		/// The symbol stroke width is a plain nullable number, not the option type used for
		/// strokeWidth.
		/// </summary>
		double? symbolStrokeWidth { get; set; }
		string symbolStrokeDasharray { get; set; }
		double? symbolSize { get; set; }
		IBorderRadiusOption borderRadius { get; set; }
	}
}
