using System;
using System.Numerics;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// A Matrix3x2 is a mathematical matrix with three rows and two columns.
	/// Used to perform standard linear transformations like rotation, translation and, scaling.
	/// Used for 2D matrix transformations.
	/// </summary>
	public static class MatrixEx
	{
		/// <summary>
		/// Creates a new <see cref="Matrix3x2"/> instance from the given array.
		/// </summary>
		/// <param name="elems">The 6 elements of the matrix.</param>
		public static Matrix3x2 CreateMatrix3x2(this float[] elems)
		{
			// The array must hold at least 6 elements, in the order M11, M12, M21, M22, M31, M32;
			// a shorter array throws.
			return new Matrix3x2(elems[0], elems[1], elems[2], elems[3], elems[4], elems[5]);
		}

		/// <summary>
		/// Gets the 6 elements of the source <see cref="Matrix3x2"/> structure.
		/// </summary>
		/// <param name="matrix">The matrix.</param>
		public static float[] GetElements(this Matrix3x2 matrix)
		{
			// The order matches CreateMatrix3x2, so converting to an array and back returns the
			// same matrix.
			return new float[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32 };
		}

		/// <summary>
		/// Performs a translation operation on the supplied matrix.
		/// </summary>
		/// <param name="matrix">The matrix to be translated.</param>
		/// <param name="offsetX">The amount to translate in the X direction.</param>
		/// <param name="offsetY">The amount to translate in the Y direction.</param>
		/// <param name="order">The order in which the transposition takes place.</param>
		/// <returns>Result of matrix multiplication.</returns>
		public static Matrix3x2 Translate(this Matrix3x2 matrix, float offsetX, float offsetY, MatrixOrderEx order = MatrixOrderEx.Prepend)
		{
			// Prepend puts the new transform on the left. With row vectors this means it is
			// applied to points before the existing matrix; Append applies it after.
			return order == MatrixOrderEx.Prepend ? Matrix3x2.CreateTranslation(offsetX, offsetY) * matrix : matrix * Matrix3x2.CreateTranslation(offsetX, offsetY);
		}

		/// <summary>
		/// Performs a rotation transposition operation around the origin from the supplied <see cref="Matrix3x2"/> instance.
		/// </summary>
		/// <param name="matrix">The matrix.</param>
		/// <param name="angle">Angle in radians.</param>
		/// <param name="order">The order in which the transposition takes place.</param>
		/// <returns>Result of matrix multiplication.</returns>
		public static Matrix3x2 Rotate(this Matrix3x2 matrix, float angle, MatrixOrderEx order = MatrixOrderEx.Prepend)
		{
			// The angle is in radians and rotation is about the origin; the order rule is the same
			// as for Translate.
			return order == MatrixOrderEx.Prepend ? Matrix3x2.CreateRotation(angle) * matrix : matrix * Matrix3x2.CreateRotation(angle);
		}

		/// <summary>
		/// Performs a rotation transposition operation around the origin from the supplied <see cref="Matrix3x2"/> instance.
		/// </summary>
		/// <param name="matrix">The matrix.</param>
		/// <param name="angle">Angle in degrees.</param>
		/// <param name="order">The order in which the transposition takes place.</param>
		/// <returns>Result of matrix multiplication.</returns>
		public static Matrix3x2 RotateDeg(this Matrix3x2 matrix, float angle, MatrixOrderEx order = MatrixOrderEx.Prepend)
		{
			// Degrees are converted to radians in double precision, so 90 becomes about 1.5708.
			return order == MatrixOrderEx.Prepend ? Matrix3x2.CreateRotation((float)(angle * Math.PI / 180d)) * matrix : matrix * Matrix3x2.CreateRotation((float)(angle * Math.PI / 180d));
		}

		/// <summary>
		/// Performs a rotation transposition operation around the supplied center point, from the supplied <see cref="Matrix3x2"/> instance.
		/// </summary>
		/// <param name="matrix">The matrix to be manipulated.</param>
		/// <param name="angle">The amount to rotate by in radians.</param>
		/// <param name="point">The center rotation point.</param>
		/// <param name="order">The order in which the transposition takes place.</param>
		/// <returns>Result of matrix multiplication.</returns>
		public static Matrix3x2 RotateAt(this Matrix3x2 matrix, float angle, Vector2 point, MatrixOrderEx order = MatrixOrderEx.Prepend)
		{
			// The center point is copied into a new vector before the rotation is created about
			// it.
			return order == MatrixOrderEx.Prepend ? Matrix3x2.CreateRotation(angle, new Vector2(point.X, point.Y)) * matrix : matrix * Matrix3x2.CreateRotation(angle, new Vector2(point.X, point.Y));
		}

		/// <summary>
		/// Performs a scaling operation from the supplied <see cref="Matrix3x2"/> instance.
		/// </summary>
		/// <param name="matrix">The matrix.</param>
		/// <param name="scaleX">Scaling by X.</param>
		/// <param name="scaleY">Scaling by Y.</param>
		/// <param name="order">The order in which the transposition takes place.</param>
		/// <returns>Result of matrix multiplication.</returns>
		public static Matrix3x2 Scale(this Matrix3x2 matrix, float scaleX, float scaleY, MatrixOrderEx order = MatrixOrderEx.Prepend)
		{
			// A scale of zero on either axis gives a matrix that cannot be inverted.
			return order == MatrixOrderEx.Prepend ? Matrix3x2.CreateScale(scaleX, scaleY) * matrix : matrix * Matrix3x2.CreateScale(scaleX, scaleY);
		}

		/// <summary>
		/// Calculates the inverse matrix of input.
		/// </summary>
		/// <param name="matrix">The matrix to be inverted.</param>
		/// <returns>The inverse of the matrix.</returns>
		public static Matrix3x2 Invert(this Matrix3x2 matrix)
		{
			// The success flag from Invert is ignored. For a matrix that cannot be inverted, the
			// out value is returned as it is.
			Matrix3x2.Invert(matrix, out var invMatrix);
			return invMatrix;
		}

		/// <summary>
		/// Transforms multiple points by this matrix and outputs new points.
		/// </summary>
		/// <param name="matrix">The matrix used for the transform.</param>
		/// <param name="points">The points to transform.</param>
		public static void TransformPoints(this Matrix3x2 matrix, PointF[] points)
		{
			// The array is updated in place, so the caller's points are overwritten.
			for (var i = 0; i < points.Length; i++)
			{
				points[i] = matrix.Transform(points[i]);
			}
		}

		/// <summary>
		/// Transforms multiple points by this matrix and outputs new points.
		/// </summary>
		/// <param name="matrix">The matrix used for the transform.</param>
		/// <param name="points">The points to transform.</param>
		public static void TransformPoints(this Matrix3x2 matrix, Vector2[] points)
		{
			// This uses Vector2.Transform, which follows the same row-vector rule as the PointF
			// overload.
			for (var i = 0; i < points.Length; i++)
			{
				points[i] = Vector2.Transform(points[i], matrix);
			}
		}

		/// <summary>
		/// Transform a <see cref="PointF"/> with the matrix.
		/// </summary>
		/// <param name="matrix">The matrix used for the transform.</param>
		/// <param name="position">The position to transform.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static PointF Transform(this Matrix3x2 matrix, PointF position)
		{
			// This is the row-vector product: x' = x*M11 + y*M21 + M31. Scaling by 2 and then
			// translating by 5 maps (1,1) to (7,7).
			var x = position.X;
			var y = position.Y;
			return new PointF(x * matrix.M11 + y * matrix.M21 + matrix.M31, x * matrix.M12 + y * matrix.M22 + matrix.M32);
		}

		/// <summary>
		/// Transform a <see cref="RectangleF"/> with the matrix.
		/// </summary>
		/// <param name="matrix">The matrix used for the transform.</param>
		/// <param name="rect">Input rectangle.</param>
		/// <returns>Result of matrix transform.</returns>
		public static RectangleF Apply(this Matrix3x2 matrix, RectangleF rect)
		{
			// reference - http://stackoverflow.com/questions/741421/transforming-a-rectangle
			var x1 = rect.Location.X;
			// Only two opposite corners are transformed, so under rotation the result is not the
			// full box around all four corners.
			var y1 = rect.Location.Y;
			var x2 = x1 + rect.Size.Width;
			var y2 = y1 + rect.Size.Height;

			var x11 = x1 * matrix.M11 + y1 * matrix.M21 + matrix.M31;
			var y11 = x1 * matrix.M12 + y1 * matrix.M22 + matrix.M32;

			var x12 = x2 * matrix.M11 + y2 * matrix.M21 + matrix.M31;
			var y12 = x2 * matrix.M12 + y2 * matrix.M22 + matrix.M32;

			// Taking the absolute value keeps the width and height non-negative when the matrix
			// flips an axis.
			var width = Math.Abs(x12 - x11);
			var height = Math.Abs(y12 - y11);

			// Under a flip, the lesser of the two transformed corners becomes the location.
			var minX = Math.Min(x11, x12);
			var minY = Math.Min(y11, y12);

			return new RectangleF(minX, minY, width, height);
		}
	}
}
