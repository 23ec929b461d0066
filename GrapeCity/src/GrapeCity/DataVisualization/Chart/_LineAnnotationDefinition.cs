
/*
 * Wraps a line overlay option as an annotation definition on a plot, and on request produces its
 * cartesian view and a legend items builder.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineAnnotationDefinition : _BaseAnnotationOverlayDefinition<ILineOverlayOption>, ILineAnnotationDefinition
    {
        public _LineAnnotationDefinition(IPlotDefinition plotDefinition, ILineOverlayOption option) : base(plotDefinition, option)
        {

        }

        public ILineOverlayOption _getLineOverlayOption()
        {
            return this._option;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // A view is produced only for options typed "Line" on cartesian plot views that are
            // not text cartesian views; otherwise null is returned and nothing is drawn.
            if (_getLineOverlayOption().type == "Line" && !(plotView is ITextCartesianPlotView) && plotView is ICartesianPlotView)
            {
                return new _CartesianLineCoordinateAnnotationOverlayView((ICartesianPlotView)plotView, this);
            }
            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayLegendItemsBuilder")
            {
                // Each query creates a new legend items builder bound to this definition; any
                // other name returns null.
                return new _LineAnnotationOverlayLegendItemsBuilder(this);
            }
            return null;
        }
    }
}
