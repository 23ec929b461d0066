/*
 * Maps each chart template type to the bitmap shown for it in the plot type list that
 * ChartQueryPanel builds, taking the image from the chart resource class. It is a single switch
 * with one return per case. A template type with no case here fails at runtime rather than getting
 * a default icon.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Advanced.Win.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartIconResolver
    {
        /// <summary>
        /// Percent and stacked variants of column, bar, area, spiral and polar each get their own
        /// PercentStacked or Stacked image. Funnel, pyramid, pie and doughnut exist here only as
        /// Stacked members, and each of them maps to the plain icon without that suffix.
        /// </summary>
        internal static Bitmap ResolveChartIcon(DvChartTemplateType type)
        {
            switch (type)
            {
                case DvChartTemplateType.Column: return DvChartResources.DvChartColumn;
                case DvChartTemplateType.ColumnPercent: return DvChartResources.DvChartColumnPercentStacked;
                case DvChartTemplateType.ColumnStacked: return DvChartResources.DvChartColumnStacked;
                case DvChartTemplateType.Bar: return DvChartResources.DvChartBar;
                case DvChartTemplateType.BarPercent: return DvChartResources.DvChartBarPercentStacked;
                case DvChartTemplateType.BarStacked: return DvChartResources.DvChartBarStacked;
                case DvChartTemplateType.Area: return DvChartResources.DvChartArea;
                case DvChartTemplateType.AreaPercent: return DvChartResources.DvChartAreaPercentStacked;
                case DvChartTemplateType.AreaStacked: return DvChartResources.DvChartAreaStacked;
                case DvChartTemplateType.Line: return DvChartResources.DvChartLine;
                case DvChartTemplateType.LineSmooth: return DvChartResources.DvChartLineSmooth;
                case DvChartTemplateType.Gauge: return DvChartResources.DvChartGauge;
                case DvChartTemplateType.Scatter: return DvChartResources.DvChartScatter;
                case DvChartTemplateType.Bubble: return DvChartResources.DvChartBubble;
                case DvChartTemplateType.RangeArea: return DvChartResources.DvChartRangeArea;
                case DvChartTemplateType.RangeBar: return DvChartResources.DvChartRangeBar;
                case DvChartTemplateType.RangeColumn: return DvChartResources.DvChartRangeColumn;
                case DvChartTemplateType.RadarArea: return DvChartResources.DvChartRadarArea;
                case DvChartTemplateType.RadarScatter: return DvChartResources.DvChartRadarScatter;
                case DvChartTemplateType.RadarLine: return DvChartResources.DvChartRadarLine;
                case DvChartTemplateType.RadarBubble: return DvChartResources.DvChartRadarBubble;
                case DvChartTemplateType.Candlestick: return DvChartResources.DvChartCandlestick;
                case DvChartTemplateType.HighLowClose: return DvChartResources.DvChartHighLowClose;
                case DvChartTemplateType.HighLowOpenClose: return DvChartResources.DvChartHighLowOpenClose;
                case DvChartTemplateType.Gantt: return DvChartResources.DvChartGantt;
                case DvChartTemplateType.Spiral: return DvChartResources.DvChartSpiral;
                case DvChartTemplateType.SpiralPercent: return DvChartResources.DvChartSpiralPercentStacked;
                case DvChartTemplateType.SpiralStacked: return DvChartResources.DvChartSpiralStacked;
                case DvChartTemplateType.Polar: return DvChartResources.DvChartPolar;
                case DvChartTemplateType.PolarPercent: return DvChartResources.DvChartPolarPercentStacked;
                case DvChartTemplateType.PolarStacked: return DvChartResources.DvChartPolarStacked;
                case DvChartTemplateType.FunnelStacked : return DvChartResources.DvChartFunnel;
                case DvChartTemplateType.PyramidStacked : return DvChartResources.DvChartPyramid;
                case DvChartTemplateType.PieStacked: return DvChartResources.DvChartPie;
                case DvChartTemplateType.DoughnutStacked : return DvChartResources.DvChartDoughnut;
                // Any value without a case, including an integer cast to an undefined member,
                // throws ArgumentException naming the parameter. If a model group contains such a
                // type, ChartQueryPanel's list building fails with this exception.
                default:
                    throw new ArgumentException($"Unsupported chart type: {type}", nameof(type));
            }
        }
    }
}
