/*
 * Base for attachment agents that attach as a rectangle: subclasses supply the corners, while the
 * defaults accept every object and do nothing on attach.
 */
namespace GrapeCity.DataVisualization.Chart {

    public abstract class _RectAttachmentAgent : AttachmentAgent {

        public abstract _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj);

        public override string _type() {
            return "rectangle";
        }

        public override bool _filter(IQueryInterface obj) {
            return true;
        }

        public override void _onAttached(IOverlayItemView overlayItemView) {
        }
    }
}
