// _DonutAttachmentAgentclass as a abstract interface for all the attachment agents of chart elements to a donut chart
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base for agents that attach overlays to donut-shaped chart elements.
    /// </summary>
    public abstract class _DonutAttachmentAgent : AttachmentAgent
    {
        public override string _type()
        {
            // Identifies this agent kind as "donut".
            return "donut";
        }
        public abstract DonutAttachInfo donutAttachmentInfo(IQueryInterface obj);
        /// <summary>
        /// Accepts every object; subclasses override to restrict.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            return true;
        }
        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
        }
    }
}
