/*
 * Renders data labels for Cartesian bar plots. It turns an Auto overlap setting into Show before
 * the shared overlap check and drawing run.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianBarDataLabelsRender : _CartesianDataLabelsRender
    {
        public _CartesianBarDataLabelsRender(ICartesianPlotView plotView) : base(plotView)
        {
        }

        public override void _render(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            // The change is stored in the field, so it persists for later calls on this instance.
            if (___overlappingLabels == OverlappingLabels.Auto)
            {
                ___overlappingLabels = OverlappingLabels.Show;
            }

            base._render(render, labels, context);
        }
    }
}
