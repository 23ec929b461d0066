/*
 * Base data label renderer: it runs the overlap checker over all labels in the configured overlap
 * mode, then draws each label not flagged as overlapping. Subclasses change the mode, the context
 * or how each label is drawn.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataLabelsRender :IDataLabelsRender
    {
        protected OverlappingLabels ___overlappingLabels;

        public _DataLabelsRender(OverlappingLabels overlappingLabels)
        {
            ___overlappingLabels = overlappingLabels;
        }

        public virtual void _render(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            _LabelOverlapChecker._checkOverlap(context, labels, ___overlappingLabels);
            foreach (var label in labels)
            {
                if (!label._getOverlap())
                {
                    _renderDataLabel(render, context, label);
                }
            }
        }

        protected virtual void _renderDataLabel(IRender render, IRenderContext context, IDataLabelView label)
        {
            // Labels whose point view is hidden are skipped. The cast expects every label here to
            // be a point data label.
            if (!(label as IPointDataLabelView)._getPointView()._isVisible())
            {
                return;
            }
            label._render(render, context);
        }
    }
}
