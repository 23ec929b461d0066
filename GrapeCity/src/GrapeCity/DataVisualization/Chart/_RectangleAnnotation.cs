/*
 * A rotatable rectangle annotation with a width and height that start at zero when not given. The
 * property setters ignore NaN and any value that is zero or negative, so after construction the
 * size can only change to a positive value.
 */
namespace GrapeCity.DataVisualization.Chart {

    /// <summary>
    /// Clone copies width, height, rotation angle and the transform info.
    /// </summary>
    public class _RectangleAnnotation : _RotatableAnnotation {
        public override IAnnotation _clone() {
            // The rotation is stored in radians and the constructor takes degrees.
            var annotation = new _RectangleAnnotation(this._width, this._height, this.rotate * 180 / GrapeCity.DataVisualization.TypeScript.Math.PI);
            if (this._transformInfo != null) {
                // The copy gets its own transform info from clone, not a shared reference.
                annotation._transformInfo = this._transformInfo.clone();
            }
            return annotation;
        }

        private double _width;
        private double _height;
        public double width {
            get { return this._width; }
            // For example, setting width to -5 or NaN leaves the previous width in place.
            set { if (!(double.IsNaN(value)) && value > 0) { this._width = value; } }
        }
        public double height {
            get { return this._height; }
            set { if (!(double.IsNaN(value)) && value > 0) { this._height = value; } }
        }
        public _RectangleAnnotation(double? width = null, double? height = null, double? rotateAngle = null) : base(rotateAngle) {
            this._width = _NativeExtension._toNonNullNumber(width, 0);
            this._height = _NativeExtension._toNonNullNumber(height, 0);
        }
    }
}
