/*
 * Attaches an error bar to a point only when the overlay's calculator asks to replace the join,
 * and then moves the base connection point onto the join value. The join value is placed in
 * position by the scale of the axis the error bar relates to.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RectangularReplaceJoinErrorBarPointAttachmentAgent : _RectangularErrorBarPointAttachmentAgent
    {
        public override bool _filter(GrapeCity.DataVisualization.Chart.IQueryInterface obj)
        {
            // Checked before the base filter, so a calculator returning false here blocks
            // attachment outright.
            if (!_overlayItem._errorBarOverlayView()._calculator()._replaceJoin()) return false;

            return base._filter(obj);
        }

        public _RectangularReplaceJoinErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarXyCartesianOverlayItemView overlayItem) : base(pointView, overlayItem)
        {
            
        }

        protected override IPoint _getConnectionPoint()
        {
            var p = base._getConnectionPoint();

            var isYRelated = _overlayItem._errorBarOverlayView()._isYRelated();
            var axis = _overlayItem._getAxisBy(isYRelated);
            // The join is scaled before the null checks below, so this lookup runs even when the
            // base point is null.
            var joinValue = axis._scaleModel._value(_overlayItem._varibility().join);
            var joinLocation = (double?)joinValue;

            if (p == null) return p;

            if (joinLocation == null) return p;

            // A vertical bar keeps the base x and takes the join location as y, and a horizontal
            // bar keeps y and replaces x; the point returned by the base is changed in place.
            if (_overlayItem._errorBarOverlayView()._isVertical())
            {
                p.y = joinLocation.Value;
            }
            else
            {
                p.x = joinLocation.Value;
            }

            return p;
        }
    }
}
