/*
 * Decides whether a bar's data label is drawn. It lays the label out first. It then checks whether
 * the bar's stacked display value lies within the y axis scale. A label that is out of range is
 * drawn only if a corner of its rotated rectangle falls inside the context's data label clip
 * rectangle.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianBarDataLabelView : _CartesianPointDataLabelView<IBarXyCartesianPointView>
    {
        public _CartesianBarDataLabelView(IBarXyCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option)
        {
        }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Layout runs here, before `_rotatedRectangle()` is read, so the corner test below
            // uses the label's current position.
            _layout(render, null, new _RenderContext());
            var yAxisView = _pointView._getCartesianSeriesView()._getCartesianGroupView()._yAxisView();
            var inAxisRange = true;
            // Range point views skip the value check and always count as in range.
            if (!_pointView._isRangePointView())
            {
                var stackValue = _pointView._getDisplayValue();
                if (stackValue != null)
                {
                    var stackValueNumber = stackValue.value;
                    var maximum = yAxisView._scaleModel._maximum;
                    var minimum = yAxisView._scaleModel._minimum;
                    // A null value, maximum or minimum counts as 0. For example, with maximum 100,
                    // a stacked value of 120 is out of range, while -5 against a null minimum (0)
                    // is also out of range.
                    if ((stackValueNumber ?? 0) > (maximum ?? 0))
                    {
                        inAxisRange = false;
                    }
                    else if ((stackValueNumber ?? 0) < (minimum ?? 0))
                    {
                        inAxisRange = false;
                    }
                }
            }

            var clipRectangle = context._dataLabelClipRectangle;
            var rotatedRectangle = _rotatedRectangle();

            // Drawing happens when there is no clip rectangle, when the value is in range, or when
            // at least one corner of the rotated label lies inside the clip.
            if (clipRectangle == null || inAxisRange
                || clipRectangle.contains(rotatedRectangle.leftTop)
                || clipRectangle.contains(rotatedRectangle.leftBottom)
                || clipRectangle.contains(rotatedRectangle.rightTop)
                || clipRectangle.contains(rotatedRectangle.rightBottom))
            {
                base._drawView(render, context);
            }
        }
    }
}
