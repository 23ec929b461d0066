/*
 * Base for attachment agents that report the "rectangle" type, accept every object in _filter and
 * do nothing when attached; subclasses supply rectAttachmentInfo.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _RectAttachmentAgent : AttachmentAgent
    {
        public override string _type()
        {
            return (string)"rectangle";
        }
        public abstract _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj);

        public override bool _filter(IQueryInterface obj)
        {
            return true;
        }
        public override void _onAttached(IOverlayItemView overlayItemView)
        {
        }
    }
}
