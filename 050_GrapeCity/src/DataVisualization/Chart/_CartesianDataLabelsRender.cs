/*
 * Renders Cartesian data labels inside the area framed by the two axes. It puts a clip rectangle
 * on the render context, lets the base renderer check overlaps and draw, then removes the
 * rectangle.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianDataLabelsRender : _DataLabelsRender
    {
        protected ICartesianPlotView _plotView;

        public _CartesianDataLabelsRender(ICartesianPlotView plotView) : base(plotView._dataPointDataLabelOption().overlappingLabels)
        {
            _plotView = plotView;
        }

        public override void _render(IRender render, List<IDataLabelView> labels, IRenderContext context)
        {

            // Takes left and width from the horizontal axis and top and height from the vertical
            // axis. For example, axes at left 40, width 300 and top 10, height 200 give Rect(40,
            // 10, 300, 200). Returns null if either axis view is missing.
            IRectangle _calculateDataLabelClipRectangle()
            {
                IAxisView horizontalAxisView = _plotView._horizontalAxisView();
                IAxisView verticalAxisView = _plotView._verticalAxisView();
                IRectangle dataLabelClipRectangle = null;
                if (horizontalAxisView != null && verticalAxisView != null)
                {
                    dataLabelClipRectangle = new Rect(horizontalAxisView._rectangle().left, verticalAxisView._rectangle().top, horizontalAxisView._rectangle().width, verticalAxisView._rectangle().height);
                }
                return dataLabelClipRectangle;
            }

            context._dataLabelClipRectangle = _calculateDataLabelClipRectangle();
            base._render(render, labels, context);
            // Cleared so the rectangle does not carry over to later users of the context.
            context._dataLabelClipRectangle = null;
        }
    }
}
