/*
 * Builds the property grid's dropdown of overlay kinds for a chart overlay, narrowing the choice
 * by the type of the chart that owns the overlay. GetStandardValues takes the OverlayDesigner from
 * the descriptor context, reads its parent chart's Type and returns one of two fixed arrays held
 * as instance fields. Converting between text and enum values is left to the EnumConverter base,
 * built for the enum type given to the constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Only the offered list is narrowed here; parsing and display of names stay with
    /// EnumConverter.
    /// </summary>
    internal sealed class OverlayTypeConverter : EnumConverter
    {
        /// <summary>
        /// Full overlay list, offered for every chart type except the two financial ones.
        /// </summary>
        OverlayType[] allTypes = new OverlayType[] { OverlayType.ReferenceLine, OverlayType.ReferenceBand,
                                                        OverlayType.LinearTrendline, OverlayType.ExponentialTrendline,
                                                        OverlayType.PowerTrendline, OverlayType.LogarithmicTrendline,
                                                        OverlayType.PolynomialTrendline, OverlayType.FourierTrendline,
                                                        OverlayType.MovingAverageTrendline, OverlayType.CumulativeMovingAverageTrendline,
                                                        OverlayType.ExponentialMovingAverageTrendline, OverlayType.WeightedMovingAverageTrendline,
                                                        OverlayType.MovingAnnualTotalTrendline };

        /// <summary>
        /// Same list without ReferenceBand, offered for Candlestick and HighLowOpenClose charts.
        /// </summary>
        OverlayType[] finTypes = new OverlayType[] { OverlayType.ReferenceLine,
                                                        OverlayType.LinearTrendline, OverlayType.ExponentialTrendline,
                                                        OverlayType.PowerTrendline, OverlayType.LogarithmicTrendline,
                                                        OverlayType.PolynomialTrendline, OverlayType.FourierTrendline,
                                                        OverlayType.MovingAverageTrendline, OverlayType.CumulativeMovingAverageTrendline,
                                                        OverlayType.ExponentialMovingAverageTrendline, OverlayType.WeightedMovingAverageTrendline,
                                                        OverlayType.MovingAnnualTotalTrendline };

        /// <summary>
        /// The enum type is handed straight to EnumConverter, which uses it for name lookup; no
        /// extra state is set up.
        /// </summary>
        public OverlayTypeConverter(Type enumType) : base(enumType)
        {
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A context instance that is not an OverlayDesigner gives null and the next line
            // throws.
            var c = context.Instance as OverlayDesigner;
            // This checks Parent.Type against ChartType, unlike the field converter, which checks
            // PlotChartType.
            if (c.Parent.Type == PageReportModel.ChartType.Candlestick || c.Parent.Type == PageReportModel.ChartType.HighLowOpenClose)
            {
                // Only these two chart types take the reduced list, so a user cannot pick
                // ReferenceBand for them from the dropdown.
                return new StandardValuesCollection(finTypes);
            }
            // Every other chart type, HighLowClose and the range types included, gets the full
            // list.
            return new StandardValuesCollection(allTypes);
        }
    }
}
