/*
 * Bar and funnel shape settings: optional bottom, top and overall widths, neck height, overlap,
 * corner radii and funnel type.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IBarOption : IOption
	{
		double? bottomWidth { get; set; }
		double? topWidth { get; set; }
		double? neckHeight { get; set; }
		double? width { get; set; }
		double? overlap { get; set; }
		IBorderRadiusOption borderRadius { get; set; }
		FunnelType funnelType { get; set; }
	}
}
