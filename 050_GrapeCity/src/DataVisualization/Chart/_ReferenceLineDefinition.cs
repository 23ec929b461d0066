/*
 * Holds a reference-line overlay's option and builds its view for cartesian plots. It also owns a
 * legend definition of Overlay type and answers one interface query with a legend-items builder.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceLineDefinition : _BaseOverlayDefinition<IReferenceLineOverlayOption>, IReferenceLineDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
    {
        private ILegendDefinition _legendOverlayDef;

        public ILegendDefinition _legendOverlayDefinition
        {
            get
            {
                return this._legendOverlayDef;
            }
            private set
            {
                this._legendOverlayDef = value;
            }
        }

        /// <summary>
        /// When the option leaves display unset, the overlay defaults to Front.
        /// </summary>
        public _ReferenceLineDefinition(IPlotDefinition plotDefinition, IReferenceLineOverlayOption option)
            : base(plotDefinition, option, _NativeExtension._toNonNullEnum<OverlayDisplay>(option.display, OverlayDisplay.Front))
        {
            this._legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }

        /// <summary>
        /// A text cartesian plot view is turned away first, even if it also counts as cartesian.
        /// Any other non-cartesian view also gets null, so no overlay is drawn.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            if (plotView is ITextCartesianPlotView)
            {
                return null;
            }
            if (!(plotView is ICartesianPlotView))
            {
                return null;
            }
            return new _ReferenceLineCartesianOverlayView(plotView as ICartesianPlotView, this);
        }

        /// <summary>
        /// Only this exact name is answered, and each call returns a new builder. Every other name
        /// returns null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _ReferenceLineOverlayLegendItemsBuilder(this);
            }
            return null;
        }
    }
}
