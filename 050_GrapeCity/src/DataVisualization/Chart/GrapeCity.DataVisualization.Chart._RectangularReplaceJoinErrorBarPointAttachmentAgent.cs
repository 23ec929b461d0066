using GrapeCity.DataVisualization.TypeScript;
using GrapeCity;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Point attach agent for error bar line parallel to x or y axis.
    /// </summary>
    public class _RectangularReplaceJoinErrorBarPointAttachmentAgent : _RectangularErrorBarPointAttachmentAgent
    {
        /// <summary>
        /// Whether point view is mounted.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            {
                // Only calculators whose _replaceJoin returns true let this agent attach; for any
                // other calculator the agent filters out every point.
                if (_overlayItem._errorBarOverlayView()._calculator()._replaceJoin())
                {
                    return base._filter(obj);
                }
                return false;
            }
        }
        /// <summary>
        /// Construct a _RectangularReplaceJoinErrorBarPointAttachmentAgent instance.
        /// </summary>
        public _RectangularReplaceJoinErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarXyCartesianOverlayItemView overlayItem) : base (pointView, overlayItem)
        {
        }
        /// <summary>
        /// Calculate the point on the error bar line connected to data point on joined side.
        /// </summary>
        protected override IPoint _getConnectionPoint()
        {
            {
                IPoint point = base._getConnectionPoint();
                bool yRelated = _overlayItem._errorBarOverlayView()._isYRelated();
                IAxisView ax = _overlayItem._getAxisBy(yRelated);
                // Maps the join value of the variability onto the related axis, giving a pixel
                // position.
                double? p = ax._scaleModel._value(_overlayItem._varibility().join);
                if (point != null && p.HasValue)
                {
                    // Vertical bars move only the y coordinate of the connection point and
                    // horizontal bars only x, so the point stays on its own line.
                    if (_overlayItem._errorBarOverlayView()._isVertical())
                    {
                        point.y = (double) p.Value;
                    }
                    else
                    {
                        point.x = (double) p.Value;
                    }
                }
                return point;
            }
        }
    }
}
