/*
 * Chooses between two legend layouts and passes measuring and arranging on to the chosen one. Each
 * call to Measure or Arrange picks the layout again from the legend's docking, its position and
 * the size passed in. A Measure and a later Arrange given differently shaped sizes can therefore
 * use different layouts. Each layout is created on first use and then kept for later calls.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class LegendLayout2 : IFitMeasurable
    {
        private readonly IMapLegend _legend;
        private readonly IItemCollection<LegendRow> _legendRows;
        private MapLegendColumnLayout _hMapLegend;
        private MultiColumnLegendLayout _vMapLegend;

        public LegendLayout2(IMapLegend legend, IItemCollection<LegendRow> legendRows)
        {
            if (legend == null)
                throw new ArgumentNullException(nameof(legend));
            if (legendRows == null)
                throw new ArgumentNullException(nameof(legendRows));
            _legend = legend;
            _legendRows = legendRows;
        }

        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints, out bool isFit)
        {
            return GetLayout(constraints).Measure(tm, canvas, constraints, out isFit);
        }

        public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
        {
            // Only the size of the bounds is used to pick the layout, so Arrange chooses by the
            // same rule as Measure.
            GetLayout(new SizeF(bounds.Width, bounds.Height))
                .Arrange(tm, canvas, bounds, out isFit);
        }

        /// <summary>
        /// Built on the first request and reused afterwards, so repeated calls share one instance
        /// of each layout.
        /// </summary>
        private IFitMeasurable Horizontal => _hMapLegend ?? (_hMapLegend = new MapLegendColumnLayout(_legend, _legendRows));
        private IFitMeasurable Vertical => _vMapLegend ?? (_vMapLegend = new MultiColumnLegendLayout(_legend, _legendRows));

        private IFitMeasurable GetLayout(SizeF constraints)
        {
            // An undocked legend follows the shape of the space. A width of 100 and a height of
            // 300 give Vertical, while a square gives Horizontal because its width is not less
            // than its height.
            if (!LegendDocking.IsDocked(_legend))
                return constraints.Width < constraints.Height ? Vertical : Horizontal;
            // A docked legend chooses by edge: positions on the top or bottom edge use Horizontal,
            // and positions on the left or right edge use Vertical. Any other value throws.
            switch (_legend.Position)
            {
                case MapPosition.TopCenter:
                case MapPosition.BottomCenter:
                case MapPosition.TopLeft:
                case MapPosition.TopRight:
                case MapPosition.BottomLeft:
                case MapPosition.BottomRight:
                    return Horizontal;
                case MapPosition.LeftTop:
                case MapPosition.LeftCenter:
                case MapPosition.LeftBottom:
                case MapPosition.RightTop:
                case MapPosition.RightCenter:
                case MapPosition.RightBottom:
                    return Vertical;
                default:
                    throw new InvalidOperationException("Legend has invalid position");

            }
        }
    }
}
