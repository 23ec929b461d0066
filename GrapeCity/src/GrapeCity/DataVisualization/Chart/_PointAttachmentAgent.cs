/*
 * Base for point attachment agents: reports type "point", accepts every object and does nothing on
 * attach unless a subclass overrides these.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The attachment agent for point.
    /// </summary>
    public abstract class _PointAttachmentAgent:AttachmentAgent
    {
        public override string _type()
        {
            return "point";
        }

        public override bool _filter(IQueryInterface obj)
        {
            return true;
        }

        /// <summary>
        /// Subclasses return the anchor coordinate and direction vectors for the object.
        /// </summary>
        public abstract PointAttachInfo pointAttachmentInfo(IQueryInterface obj);

        public override void _onAttached(IOverlayItemView overlayItemView)
        {
        }
    }
}
