/*
 * Represents a 2D affine transform as six numbers [a, b, c, d, e, f], which transformPoint applies
 * as x' = a*x + c*y + e and y' = b*x + d*y + f. translate, rotate, scale, skew, shear and
 * transform each pass an operation matrix to Multiply. Multiply overwrites the six values in place
 * with the current matrix times that operation, so the newest operation acts on points first.
 * invert and clone return separate Matrix objects, and reset restores the identity in place.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class Matrix : IMatrix, ICloneable<IMatrix>
    {
        private List<double> _values = null;
        public List<double> values
        {
            get { return _values; }
            private set { _values = value; }
        }

        /// <summary>
        /// A list whose count is not exactly six throws RuntimeError; null yields the identity [1,
        /// 0, 0, 1, 0, 0].
        /// </summary>
        public Matrix(List<double> values = null)
        {
            if (values != null)
            {
                if (values.Count != (int)6)
                {
                    throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { values });
                }
                this.values = values.slice();
            }
            else
            {
                this.values = new List<double> { (double)1, (double)0, (double)0, (double)1, (double)0, (double)0 };
            }
        }

        /// <summary>
        /// Computes current times operation, where the operation maps (x, y) to (m11*x + m21*y +
        /// dx, m12*x + m22*y + dy). All six old values are read first because each new value needs
        /// several of them. Example: identity, translate(10, 5), then scale(2) gives [2, 0, 0, 2,
        /// 10, 5], so (1, 1) maps to (12, 7): it is scaled first, then shifted.
        /// </summary>
        private void Multiply(double m11, double m12, double m21, double m22, double dx, double dy)
        {
            var a0 = values.get(0);
            var b0 = values.get(1);
            var c0 = values.get(2);
            var d0 = values.get(3);
            var e0 = values.get(4);
            var f0 = values.get(5);
            values.set(0, a0 * m11 + c0 * m12);
            values.set(1, b0 * m11 + d0 * m12);
            values.set(2, a0 * m21 + c0 * m22);
            values.set(3, b0 * m21 + d0 * m22);
            values.set(4, a0 * dx + c0 * dy + e0);
            values.set(5, b0 * dx + d0 * dy + f0);
        }

        public IMatrix clone()
        {
            return new Matrix(values);
        }

        public void reset()
        {
            values.set(0, (double)1);
            values.set(1, (double)0);
            values.set(2, (double)0);
            values.set(3, (double)1);
            values.set(4, (double)0);
            values.set(5, (double)0);
        }

        /// <summary>
        /// Returns null when the determinant a*d - b*c is exactly zero; otherwise returns a new
        /// matrix and leaves this one unchanged. Example: [2, 0, 0, 2, 10, 5] has det 4 and inverts
        /// to [0.5, 0, 0, 0.5, -5, -2.5], which maps (12, 7) back to (1, 1).
        /// </summary>
        public IMatrix invert()
        {
            var a = values.get(0);
            var c = values.get(2);
            var e = values.get(4);
            var b = values.get(1);
            var d = values.get(3);
            var f = values.get(5);
            var det = ((double)a * d) - ((double)b * c);
            if ((double)0 == det)
            {
                return null;
            }

            det = (double)1 / det;
            var inverted = new List<double>();
            inverted.push(new double[] { (double)d * det });
            inverted.push(new double[] { -(double)b * det });
            inverted.push(new double[] { -(double)c * det });
            inverted.push(new double[] { (double)a * det });
            inverted.push(new double[] { ((double)c * f - (double)d * e) * det });
            inverted.push(new double[] { ((double)b * e - (double)a * f) * det });
            return new Matrix(inverted);
        }

        /// <summary>
        /// A null matrix leaves this one unchanged; otherwise the given matrix is composed as the
        /// innermost operation, like the built-in operations.
        /// </summary>
        public void transform(IMatrix matrix)
        {
            switch (matrix)
            {
                case null:
                    break;

                default:
                    var values = matrix.values;
                    this.Multiply(values.get(0), values.get(1), values.get(2), values.get(3), values.get(4), values.get(5));
                    break;
            }
        }

        /// <summary>
        /// A missing offsetY counts as 0; NaN in either offset throws AssertError before anything
        /// changes.
        /// </summary>
        public void translate(double offsetX, double? offsetY = null)
        {
            var offsetY_d = _NativeExtension._toNonNullNumber(offsetY, (double)0);
            if (Functions.isNaN(offsetX) || Functions.isNaN(offsetY_d))
            {
                throw new AssertError(ErrorCode.InvalidArgument, new object[] { offsetX, offsetY });
            }
            this.Multiply((double)1, (double)0, (double)0, (double)1, offsetX, offsetY_d);
        }

        /// <summary>
        /// The angle goes straight to Math.cos and Math.sin, and the offsets keep the center fixed.
        /// Example: at pi/2 about (1, 0), taking cos as 0 and sin as 1 gives dx 1 and dy -1, so (1,
        /// 0) maps to itself.
        /// </summary>
        public void rotate(double angle, IPoint center = null)
        {
            if (Functions.isNaN(angle))
            {
                throw new AssertError(ErrorCode.InvalidArgument, new object[] { angle });
            }

            double cx = center == null ? (double)0 : center.x;
            double cy = center == null ? (double)0 : center.y;
            var cos0s = Math.cos(angle);
            var sinO = Math.sin(angle);
            this.Multiply(cos0s, sinO, -sinO, cos0s, ((double)1 - cos0s) * cx + cy * sinO, ((double)1 - cos0s) * cy - cx * sinO);
        }

        /// <summary>
        /// A missing scaleY falls back to scaleX, so scale(2) is uniform; NaN throws AssertError.
        /// </summary>
        public void scale(double scaleX, double? scaleY = null)
        {
            var scaleY_d = _NativeExtension._toNonNullNumber(scaleY, scaleX);
            if (Functions.isNaN(scaleX) || Functions.isNaN(scaleY_d))
            {
                throw new AssertError(ErrorCode.InvalidArgument, new object[] { scaleX, scaleY });
            }
            this.Multiply(scaleX, (double)0, (double)0, scaleY_d, (double)0, (double)0);
        }

        /// <summary>
        /// tan(skewX) adds a multiple of y into x, and tan(skewY) adds a multiple of x into y. A
        /// NaN skewX returns without changing the matrix.
        /// </summary>
        public void Skew(double skewX, double skewY)
        {
            if (Functions.isNaN(skewX))
            {
                return;
            }
            this.Multiply((double)1, Math.tan(skewY), Math.tan(skewX), (double)1, (double)0, (double)0);
        }

        public void skewX(double angle)
        {
            this.Skew(angle, (double)0);
        }

        public void skewY(double angle)
        {
            this.Skew((double)0, angle);
        }

        /// <summary>
        /// Takes the off-diagonal factors directly instead of angles; a NaN in either returns with
        /// the matrix unchanged.
        /// </summary>
        public void shear(double shearX, double shearY)
        {
            if (Functions.isNaN(shearX) || Functions.isNaN(shearY))
            {
                return;
            }
            this.Multiply((double)1, shearY, shearX, (double)1, (double)0, (double)0);
        }

        /// <summary>
        /// Writes into output when one is given, so callers can reuse one Point; otherwise
        /// allocates a new Point.
        /// </summary>
        public IPoint transformPoint(double x, double y, IPoint output = null)
        {
            if (output == null)
            {
                output = new Point((double)0, (double)0);
            }

            output.x = this.values.get(0) * x + this.values.get(2) * y + this.values.get(4);
            output.y = this.values.get(1) * x + this.values.get(3) * y + this.values.get(5);
            return output;
        }
    }
}
