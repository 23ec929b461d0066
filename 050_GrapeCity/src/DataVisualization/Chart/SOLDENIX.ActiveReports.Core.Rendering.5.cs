/*
 * Defines rectangle-shaped annotations. _RectangleAnnotation keeps a width and height whose
 * setters ignore invalid values, while its constructor writes the fields directly.
 * _AnchoredPointRectangleAnnotation first sizes its anchored transform in _initTransform as the
 * shape plus its stroke width. _renderAnnotation then draws a rectangle inset by half the stroke
 * inside that box.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RectangleAnnotation : _RotatableAnnotation
    {
        private double _width;

        private double _height;

        public override IAnnotation _clone()
        {
            // The copy carries width, height, rotation (stored in radians, passed in degrees) and
            // the transform info.
            var clone = new _RectangleAnnotation(_width, _height, rotate * 180 / System.Math.PI);
            if (_transformInfo != null)
            {
                clone._transformInfo = _transformInfo.clone();
            }
            return clone;
        }

        public double width
        {
            get
            {
                return _width;
            }
            set
            {
                // Zero, negative and NaN widths are ignored, and the previous width is kept.
                if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value) || !(value > 0.0))
                {
                    return;
                }
                _width = value;
            }
        }

        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value) || !(value > 0.0))
                {
                    return;
                }
                _height = value;
            }
        }

        public _RectangleAnnotation(double? width = null, double? height = null, double? rotateAngle = null)
            : base(rotateAngle)
        {
            // This bypasses the setters, so a size of 0, including one defaulted from null, is
            // accepted here even though the setters would reject it.
            _width = _NativeExtension._toNonNullNumber(width, 0.0);
            _height = _NativeExtension._toNonNullNumber(height, 0.0);
        }
    }
    public class _AnchoredPointRectangleAnnotation : _AnchoredPointAnnotation
    {
        public _AnchoredPointRectangleAnnotation(double? width = null, double? height = null, double? rotateAngle = null)
            : base(width, height, rotateAngle)
        {
        }

        /// <summary>
        /// A style with no stroke width counts as 0, so the sizes below are not padded.
        /// </summary>
        protected virtual double _strokeWidth()
        {
            var value = _annotationStyle().strokeWidth;
            if (!value.HasValue)
            {
                return 0.0;
            }
            return value.Value;
        }

        protected override void _initTransform(IRender render)
        {
            double strokeWidth;
            var matrixTransformInfo = _getMatrixTransformInfo() as _AnchoredTransformInfo;
            strokeWidth = _strokeWidth();
            // The transform box grows by one full stroke width; for example, width 100 with stroke
            // 4 gives 104.
            matrixTransformInfo.width = width + strokeWidth;
            matrixTransformInfo.height = height + strokeWidth;
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            double strokeWidth;
            var matrixTransformInfo = _getMatrixTransformInfo() as _AnchoredTransformInfo;
            // Nothing is drawn until there is a connection point and a non-zero size. With width
            // and stroke both 0, the box width is 0 and drawing is skipped.
            if (matrixTransformInfo.connectionPoint == null)
            {
                return;
            }
            if (matrixTransformInfo.width == 0.0)
            {
                return;
            }
            if (matrixTransformInfo.height == 0.0)
            {
                return;
            }
            strokeWidth = _strokeWidth();
            // Offsetting by half the stroke and shrinking by a full stroke maps the 104-wide box
            // back to a 100-wide rectangle that starts 2 units in from the box's left edge.
            render.drawRect(matrixTransformInfo.left + strokeWidth / 2.0, matrixTransformInfo.top + strokeWidth / 2.0, matrixTransformInfo.width - strokeWidth, matrixTransformInfo.height - strokeWidth, null, _matrix);
        }
    }
}
