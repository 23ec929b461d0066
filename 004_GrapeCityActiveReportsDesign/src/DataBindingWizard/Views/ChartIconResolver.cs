/*
 * Maps each chart template kind to the bitmap that represents it, so a view can get an icon from a
 * template value with one stateless call. The percent variants of column, bar, area, spiral and
 * polar return the percent-stacked images. The funnel, pyramid, pie and doughnut kinds appear only
 * as stacked values, and each of them returns its plain image. Any value without a case throws
 * instead of returning null.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using DvChartResources = GrapeCity.ActiveReports.Advanced.Win.Resources.DvChartResources;
	internal static class ChartIconResolver
	{
		internal static Bitmap ResolveChartIcon(DvChartTemplateType type)
		{
			switch (type)
			{
				case DvChartTemplateType.Column:
					return DvChartResources.DvChartColumn;
				// Percent kinds map to the percent-stacked images, and stacked kinds map to the
				// stacked images; bar, area, spiral and polar below follow the same pattern.
				case DvChartTemplateType.ColumnPercent:
					return DvChartResources.DvChartColumnPercentStacked;
				case DvChartTemplateType.ColumnStacked:
					return DvChartResources.DvChartColumnStacked;

				case DvChartTemplateType.Bar:
					return DvChartResources.DvChartBar;
				case DvChartTemplateType.BarPercent:
					return DvChartResources.DvChartBarPercentStacked;
				case DvChartTemplateType.BarStacked:
					return DvChartResources.DvChartBarStacked;

				case DvChartTemplateType.Area:
					return DvChartResources.DvChartArea;
				case DvChartTemplateType.AreaPercent:
					return DvChartResources.DvChartAreaPercentStacked;
				case DvChartTemplateType.AreaStacked:
					return DvChartResources.DvChartAreaStacked;

				// Line has a smooth variant but no stacked or percent kinds, so only these two
				// cases exist for it.
				case DvChartTemplateType.Line:
					return DvChartResources.DvChartLine;
				case DvChartTemplateType.LineSmooth:
					return DvChartResources.DvChartLineSmooth;

				case DvChartTemplateType.Gauge:
					return DvChartResources.DvChartGauge;

				case DvChartTemplateType.Scatter:
					return DvChartResources.DvChartScatter;
				case DvChartTemplateType.Bubble:
					return DvChartResources.DvChartBubble;

				case DvChartTemplateType.RangeArea:
					return DvChartResources.DvChartRangeArea;
				case DvChartTemplateType.RangeBar:
					return DvChartResources.DvChartRangeBar;
				case DvChartTemplateType.RangeColumn:
					return DvChartResources.DvChartRangeColumn;

				case DvChartTemplateType.RadarArea:
					return DvChartResources.DvChartRadarArea;
				case DvChartTemplateType.RadarScatter:
					return DvChartResources.DvChartRadarScatter;
				case DvChartTemplateType.RadarLine:
					return DvChartResources.DvChartRadarLine;
				case DvChartTemplateType.RadarBubble:
					return DvChartResources.DvChartRadarBubble;

				case DvChartTemplateType.Candlestick:
					return DvChartResources.DvChartCandlestick;
				case DvChartTemplateType.HighLowClose:
					return DvChartResources.DvChartHighLowClose;
				case DvChartTemplateType.HighLowOpenClose:
					return DvChartResources.DvChartHighLowOpenClose;

				case DvChartTemplateType.Gantt:
					return DvChartResources.DvChartGantt;

				case DvChartTemplateType.Spiral:
					return DvChartResources.DvChartSpiral;
				case DvChartTemplateType.SpiralPercent:
					return DvChartResources.DvChartSpiralPercentStacked;
				case DvChartTemplateType.SpiralStacked:
					return DvChartResources.DvChartSpiralStacked;

				case DvChartTemplateType.Polar:
					return DvChartResources.DvChartPolar;
				case DvChartTemplateType.PolarPercent:
					return DvChartResources.DvChartPolarPercentStacked;
				case DvChartTemplateType.PolarStacked:
					return DvChartResources.DvChartPolarStacked;

				// Only the stacked kind exists for funnel, and it maps to the plain funnel image;
				// pyramid, pie and doughnut below are handled the same way.
				case DvChartTemplateType.FunnelStacked:
					return DvChartResources.DvChartFunnel;

				case DvChartTemplateType.PyramidStacked:
					return DvChartResources.DvChartPyramid;

				case DvChartTemplateType.PieStacked:
					return DvChartResources.DvChartPie;

				case DvChartTemplateType.DoughnutStacked:
					return DvChartResources.DvChartDoughnut;

				// Reached by any value not matched above, for example an integer cast to the
				// enumeration that has no named member; the ArgumentException names the parameter
				// and the value.
				default:
					throw new System.ArgumentException(string.Format("Unsupported chart type: {0}", type), nameof(type));
			}
		}
	}
}
