/*
 * Holds a reference band's option and its plot definition, and builds the matching view for a plot
 * view. Display falls back to Front when the option leaves it unset. Each definition creates its
 * own legend overlay definition of type Overlay.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    public class _ReferenceBandDefinition : _BaseOverlayDefinition<IReferenceBandOverlayOption>, IReferenceBandDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
    {
        public ILegendDefinition _legendOverlayDefinition { get; private set; }
        public _ReferenceBandDefinition(IPlotDefinition plotDefinition, IReferenceBandOverlayOption option) :
                                base(plotDefinition, option, _NativeExtension._toNonNullEnum(option.display, OverlayDisplay.Front))
        {
            this._legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Only Cartesian plot views that are not text Cartesian views get a band view; every
            // other plot view gets null.
            if (plotView is ICartesianPlotView && !(plotView is ITextCartesianPlotView))
                return new _ReferenceBandCartesianOverlayView((plotView as ICartesianPlotView), this);
            return default;
        }
    }
}
