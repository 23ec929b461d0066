/*
 * Draws a tick label for a radial axis, rotating its text by the label angle. When the axis points
 * into the left half, the text is also turned by half a turn so it does not read upside down.
 * After rendering, the label's rotated bounds are added to the context's axis label list.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
public class _RadialAxisLabelView : _CartesianAxisLabelView, IRadialAxisLabelView
{
    public _RadialAxisLabelView(IAxisView axisView, string label, double tick, DataValueType value)
        : base(axisView, label, tick, value, null)
    {
    }

    protected override void _drawView(IRender render, IRenderContext context)
    {
        var radialAxisView = _getAxisView() as IRadialAxisView;
        var startAngle = radialAxisView._startAngle();
        var originAngle = radialAxisView._getOriginAngle();
        // An origin angle, when present, replaces the axis start angle.
        if (originAngle.HasValue)
        {
            startAngle = originAngle.Value;
        }
        // Negative angles are raised in steps of 2π, so -π/2 becomes 3π/2.
        while (startAngle < 0)
        {
            startAngle = startAngle + _Utility._PI2;
        }

        var position = _getTextLocation();
        var angleType = _getTextAngle();
        var isReversed = false;
        // A negative cosine means the axis direction points left, with the angle strictly between
        // π/2 and 3π/2.
        if (Math.cos(startAngle) < 0)
        {
            isReversed = true;
        }

        IMatrix transform = null;
        if (angleType.HasValue && position != null)
        {
            // Reversed labels always get a rotation, even at angle 0, where it becomes -π;
            // non-reversed labels at angle 0 keep a null transform.
            if (isReversed)
            {
                transform = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(angleType.Value) - Math.PI, position);
            }
            else if (angleType.Value != 0)
            {
                transform = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(angleType.Value), position);
            }
        }

        // Assigning null clears any rotation left from an earlier draw.
        _textView()._transform = transform;
        _textView()._render(render, context);
        context._axisLabels.push(_getRotatedRectangle());
    }
}
}
