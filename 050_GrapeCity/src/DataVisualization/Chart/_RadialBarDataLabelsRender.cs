/*
 * Renders radial bar data labels. It orders the labels by the sweep of their bars, then runs the
 * shared overlap check and drawing with no clip rectangle on the context.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialBarDataLabelsRender : _DataLabelsRender
    {
        public _RadialBarDataLabelsRender(OverlappingLabels overlappingLabels) : base(overlappingLabels)
        {
        }

        private void _sortDataLables(List<IDataLabelView> labels)
        {
            void _checkOverlapForBars(List<IDataLabelView> dataLabels)
            {
                // The comparer returns the difference of the two sweeps. It relies on every label
                // being a point data label on a radial bar point view.
                ArrayExtension.sort(dataLabels, (a, b) => {
                    var aLabel = a as IPointDataLabelView;
                    var bLabel = b as IPointDataLabelView;
                    var aPointView = aLabel._getPointView() as IBarRadialCartesianPointView;
                    var bPointView = bLabel._getPointView() as IBarRadialCartesianPointView;
                    return aPointView._getSweep() - bPointView._getSweep();

                });
            };

            _checkOverlapForBars(labels);
        }


        public override void _render(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {
            _sortDataLables(labels);            
            // Set to null both before and after the base render, so no clip rectangle limits these
            // labels or stays on the context for later renderers.
            context._dataLabelClipRectangle = null;
            base._render(render,labels, context);
            context._dataLabelClipRectangle = null;
        }
    }
}
