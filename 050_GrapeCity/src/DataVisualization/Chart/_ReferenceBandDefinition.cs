/*
 * Pairs a reference-band option with its plot definition, passing Front as the fallback display.
 * It also creates an Overlay-type legend definition for the same plot. When asked, it builds the
 * view that draws the band.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceBandDefinition : _BaseOverlayDefinition<IReferenceBandOverlayOption>
        , IReferenceBandDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
    {
        public _ReferenceBandDefinition(IPlotDefinition plotDefinition, IReferenceBandOverlayOption option)
            : base(plotDefinition, option, _NativeExtension._toNonNullEnum<OverlayDisplay>(option.display, OverlayDisplay.Front))
        {
            _legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }

        public GrapeCity.DataVisualization.Chart.ILegendDefinition _legendOverlayDefinition
        {
            get;
            private set;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Text cartesian plot views are cartesian too, but they are excluded here, so they get
            // null and no band view.
            if (plotView is ICartesianPlotView &&
                !(plotView is GrapeCity.DataVisualization.Chart.ITextCartesianPlotView))
            {
                var overlayView = new _ReferenceBandCartesianOverlayView(plotView as ICartesianPlotView, this);
                return overlayView;
            }

            return null;
        }
    }
}
