/*
 * Draws each point of a series as a candlestick built from four value views. OnBeginSeries stores
 * the views, one reused CandlestickShape and the series in fields, and OnEndSeries clears them, so
 * ComputePointPosition can use them for each point in between. The legend shows one line marker
 * named after the series.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using GrapeCity.ActiveReports.Chart.Core;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
    using System;
    using System.Drawing;

    internal sealed class CandlestickLegendRenderer : PointSeriesRenderer
    {
        private SeriesViewCollection values;
        private CandlestickShape candlestick;
        private SeriesDescriptor currentSeries;

        public CandlestickLegendRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        protected override void OnBeginSeries(GraphicsStateBase graphics, SeriesDescriptor series)
        {
            this.values = series.Entries;
            this.candlestick = new CandlestickShape();
            this.currentSeries = series;
        }

        protected override void OnEndSeries(GraphicsStateBase graphics, SeriesDescriptor series)
        {
            this.values = null;
            this.candlestick = null;
            this.currentSeries = null;
        }

        /// <summary>
        /// If any of the four views is hidden at index, the point gets an empty position. Otherwise
        /// each value is mapped through the vertical axis and the shape gets those four positions
        /// at x. The value views use index as given, but the connector style comes from option
        /// firstIndex + index.
        /// </summary>
        protected override void ComputePointPosition(GraphicsStateBase graphics, float x, int index, out System.Drawing.PointF position)
        {
            if (this.values[0].IsColumnHidden(index) || this.values[1].IsColumnHidden(index) || this.values[2].IsColumnHidden(index) || this.values[3].IsColumnHidden(index))
            {
                position = System.Drawing.PointF.Empty;
                return;
            }

            Axis2 axis = this.Model.VerticalAxis;
            double first = axis.ValueToPosition(this.values[0][index]);
            double second = axis.ValueToPosition(this.values[1][index]);
            double third = axis.ValueToPosition(this.values[2][index]);
            double fourth = axis.ValueToPosition(this.values[3][index]);
            this.candlestick.SetGeometry(x, first, second, third, fourth);
            this.candlestick.Connector = this.currentSeries.Options[this.firstIndex + index].bols as ConnectorStyle;
            // The shape's __n50a0f223bb57b1cd177bbcc7 is called with the graphics. The returned
            // position lies at x on the first value.
            this.candlestick.__n50a0f223bb57b1cd177bbcc7(graphics);
            position = new System.Drawing.PointF(x, (float)first);
        }

        public override int GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes index)
        {
            // Four entry views are required, matching values[0] through values[3]. Other indexes
            // come from the base class.
            if (index == GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count)
            {
                return 4;
            }

            return base.GetSeriesIndex(index);
        }

        public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
        {
            // A single line marker, named with GetSeriesName, stands for the whole series.
            LegendMarker marker = new LineLegendMarker(series, SeriesRenderer.GetSeriesName(series));
            return new LegendMarker[] { marker };
        }
    }
}
