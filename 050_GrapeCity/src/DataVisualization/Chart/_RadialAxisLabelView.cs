/*
 * Draws one label of a radial axis. The text is rotated according to the label's text angle and to
 * the side of the chart the axis points toward. After drawing, the label's rotated rectangle is
 * recorded in the render context.
 */
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialAxisLabelView : _CartesianAxisLabelView, IRadialAxisLabelView
    {
        public _RadialAxisLabelView(IAxisView axisView, string label, double tick, GrapeCity.DataVisualization.Options.DataValueType value)
            : base(axisView, label, tick, value)
        {
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            var axis = this._getAxisView() as IRadialAxisView;
            var angle = axis._startAngle();
            var originAngle = axis._getOriginAngle();
            // An origin angle, when set, replaces the axis start angle.
            if (originAngle.HasValue)
            {
                angle = axis._getOriginAngle().Value;
            }
            // Adds full turns until the angle is non-negative. For example, −π/2 becomes 3π/2.
            while (angle < 0)
            {
                angle += _Utility._PI2;
            }
            var location = this._getTextLocation();
            var textAngle = this._getTextAngle();
            bool isFlipped = false;
            // A negative cosine means the axis points into the left half of the circle.
            if (Math.cos(angle) < 0)
            {
                isFlipped = true;
            }
            IMatrix matrix = null;
            if (textAngle.HasValue && location != null)
            {
                // Flipped labels get an extra −π rotation. For example, a text angle of 30° on an
                // axis at π rotates by π/6 − π.
                if (isFlipped)
                {
                    matrix = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(textAngle.Value) - Math.PI, location);
                }
                else if (textAngle != 0)
                {
                    matrix = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(textAngle.Value), location);
                }
            }
            // The matrix is assigned every time, so an unflipped label at text angle 0, or one
            // with no text angle or location, draws with a null transform.
            this._textView()._transform = matrix;
            this._textView()._render(render, context);
            context._axisLabels.push(this._getRotatedRectangle());
        }
    }
}
