/*
 * Base for line attachments: it reports the type "line", accepts every object through _filter and
 * does nothing when attached, so subclasses only have to compute start and end points in
 * lineAttachmentInfo.
 */
using GrapeCity.DataVisualization.TypeScript;
using _Array = GrapeCity.DataVisualization.TypeScript._Array;
using _RegExp = GrapeCity.DataVisualization.TypeScript._RegExp;
using Date = GrapeCity.DataVisualization.TypeScript.Date;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _LineAttachmentAgent : AttachmentAgent
    {
        public override string _type()
        {
            return "line";
        }

        public override bool _filter(IQueryInterface obj)
        {
            return true;
        }

        public override void _onAttached(IOverlayItemView overlayItemView)
        {
        }

        public abstract ILineAttachInfo lineAttachmentInfo(IQueryInterface obj);
    }
}
