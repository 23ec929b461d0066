/*
 * Holds a 2D affine transform as six numbers [a, b, c, d, e, f], where a point maps to (a*x + c*y
 * + e, b*x + d*y + f). Every operation (translate, rotate, scale, skew, shear, transform) builds
 * its own six numbers and composes them into this matrix in place through _transform. Calls
 * therefore accumulate, and their order matters. A null list gives the identity matrix, and invert
 * returns a new matrix or null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;
namespace GrapeCity.DataVisualization.Chart
{
    public class Matrix : IMatrix, ICloneable<IMatrix>
    {
        /// <summary>
        /// Multiplies this matrix by the given one on the right, so the new step acts on a point
        /// before the steps already stored. For example, after translate(10) a following scale(2)
        /// maps x=1 to 1*2+10=12, not 22.
        /// </summary>
        private void _transform(double a, double b, double c, double d, double e, double f)
        {
            // All six old values are read first because each new entry needs the old ones.
            var ta = this.values[(0)];
            var tb = this.values[(1)];
            var tc = this.values[(2)];
            var td = this.values[(3)];
            var te = this.values[(4)];
            var tf = this.values[(5)];
            this.values[(0)] = ta * a + tc * b;
            this.values[(1)] = tb * a + td * b;
            this.values[(2)] = ta * c + tc * d;
            this.values[(3)] = tb * c + td * d;
            this.values[(4)] = ta * e + tc * f + te;
            this.values[(5)] = tb * e + td * f + tf;
        }

        public IMatrix clone()
        {
            return new Matrix(this.values);
        }

        /// <summary>
        /// Any list given must hold exactly six numbers, otherwise this throws.
        /// </summary>
        public Matrix(List<double> values = null)
        {
            if (values != null)
            {
                if (values.Count == (6))
                {
                    this.values = values.slice();
                    return;
                }
                throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { values });
            }
            this.values = new List<double>
            {
                1,
                0,
                0,
                1,
                0,
                0
            };
        }

        /// <summary>
        /// Index order is a, b, c, d, e, f, the layout read by transformPoint.
        /// </summary>
        public List<double> values { get; private set; }


        /// <summary>
        /// Restores the identity in place, keeping the same list instance.
        /// </summary>
        public void reset()
        {
            this.values[(0)] = 1;
            this.values[(1)] = 0;
            this.values[(2)] = 0;
            this.values[(3)] = 1;
            this.values[(4)] = 0;
            this.values[(5)] = 0;
        }

        /// <summary>
        /// For example, scale(2) gives [2,0,0,2,0,0], with determinant 4 and inverse
        /// [0.5,0,0,0.5,0,0].
        /// </summary>
        public IMatrix invert()
        {
            var a = this.values[(0)];
            var c = this.values[(2)];
            var e = this.values[(4)];
            var b = this.values[(1)];
            var d = this.values[(3)];
            var f = this.values[(5)];
            double determinant = a * d - b * c;
            // An exact zero determinant means the transform collapses space and cannot be
            // reversed, so null is returned. Very small nonzero values still pass.
            if (determinant == (0))
            {
                return null;
            }
            determinant = 1 / determinant;
            var invMatrix = new List<double>();
            invMatrix.push(d * determinant);
            invMatrix.push(-b * determinant);
            invMatrix.push(-c * determinant);
            invMatrix.push(a * determinant);
            // The new offsets are -(inverse linear part × old offset), which undoes the
            // translation after undoing the linear part.
            invMatrix.push((c * f - d * e) * determinant);
            invMatrix.push((b * e - a * f) * determinant);
            return new Matrix(invMatrix);
        }

        /// <summary>
        /// A null matrix leaves this one unchanged.
        /// </summary>
        public void transform(IMatrix matrix)
        {
            if (matrix != null)
            {
                var matrixValues = matrix.values;
                this._transform(matrixValues[(0)], matrixValues[(1)], matrixValues[(2)], matrixValues[(3)], matrixValues[(4)], matrixValues[(5)]);
            }
        }

        public void translate(double offsetX, double? offsetY = null)
        {
            // A missing offsetY is passed on with 0 as the fallback.
            var offsetY_ = _NativeExtension._toNonNullNumber(offsetY, 0);
            if (isNaN(offsetX) || isNaN(offsetY_))
            {
                throw new AssertError(ErrorCode.InvalidArgument, new object[] { offsetX, offsetY });
            }
            this._transform(1, 0, 0, 1, offsetX, offsetY_);
        }

        public void rotate(double angle, IPoint center = null)
        {
            if (isNaN(angle))
            {
                throw new AssertError(ErrorCode.InvalidArgument, new object[] { angle });
            }
            double x;
            double y;
            if (center == null)
            {
                x = 0;
            }
            else
            {
                x = center.x;
            }
            if (center == null)
            {
                y = 0;
            }
            else
            {
                y = center.y;
            }
            var cos = Math.cos(angle);
            var sin = Math.sin(angle);
            // The offsets make this a rotation about (x, y), so that point maps onto itself. For
            // x, cos*x - sin*y + (1-cos)*x + y*sin gives back x.
            this._transform(cos, sin, -sin, cos, (1 - cos) * x + y * sin, (1 - cos) * y - x * sin);
        }

        public void scale(double scaleX, double? scaleY = null)
        {
            // A missing scaleY is passed on with scaleX as the fallback.
            var scaleY_ = _NativeExtension._toNonNullNumber(scaleY, scaleX);
            if (isNaN(scaleX) || isNaN(scaleY_))
            {
                throw new AssertError(ErrorCode.InvalidArgument, new object[] { scaleX, scaleY });
            }
            this._transform(scaleX, 0, 0, scaleY_, 0, 0);
        }

        public void skew(double skewX, double skewY)
        {
            // Unlike translate and scale, a NaN skewX returns silently instead of throwing.
            if (isNaN(skewX))
            {
                return;
            }
            // The angles are in radians, and their tangents fill the off-diagonal entries.
            this._transform(1, Math.tan(skewY), Math.tan(skewX), 1, 0, 0);
        }

        public void skewX(double angle)
        {
            skew(angle, 0);
        }

        public void skewY(double angle)
        {
            skew(0, angle);
        }

        public void shear(double shearX, double shearY)
        {
            if (isNaN(shearX) || isNaN(shearY))
            {
                return;
            }
            // Shear takes raw factors rather than angles.
            this._transform(1, shearY, shearX, 1, 0, 0);
        }

        /// <summary>
        /// A supplied output point is overwritten and returned, which avoids an allocation.
        /// </summary>
        public IPoint transformPoint(double x, double y, IPoint output = null)
        {
            if (output == null)
            {
                output = new Point(0, 0);
            }
            output.x = this.values[(0)] * x + this.values[(2)] * y + this.values[(4)];
            output.y = this.values[(1)] * x + this.values[(3)] * y + this.values[(5)];
            return output;
        }
    }
}
