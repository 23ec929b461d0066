/*
 * Base for barcode drawing devices that turns a reading direction into a rotation about the center
 * of the drawing bounds. The constructor maps the direction to 0, 90, 180 or 270 degrees, stores
 * that angle and builds Transform once. Derived devices read Angle and Transform, and
 * RotateRectangle maps a rectangle through Transform into an axis-aligned box.
 */
using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.BarCodes
{
	public abstract class DrawingDeviceBase : IDisposable
	{
		protected const float TwipsPerInch = 1440f;
		private readonly float _angle;

		protected DrawingDeviceBase(Direction direction, RectangleF bounds)
		{
			float scaleX;
			GetAngleAndScaleX(direction, bounds, out _angle, out scaleX);
			Transform = GetTransform(bounds, _angle, 1f);
		}

		protected Matrix3x2 Transform
		{
			get;
			private set;
		}

		protected float Angle
		{
			get
			{
				return _angle;
			}
		}

		protected internal RectangleF RotateRectangle(RectangleF bounds)
		{
			if (!Transform.IsIdentity)
			{
				// Two opposite corners are enough because, at multiples of 90 degrees, they land
				// on opposite corners of the turned box, and min and max then rebuild it. Example:
				// bounds at 0,0 sized 200 by 100, turned 90 degrees about their center 100,50,
				// give x 50 to 150 and y -50 to 150.
				PointF[] points = new PointF[] { bounds.Location, new PointF(bounds.Right, bounds.Bottom) };
				MatrixEx.TransformPoints(Transform, points);
				PointF topLeft = new PointF(Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y));
				PointF bottomRight = new PointF(Math.Max(points[0].X, points[1].X), Math.Max(points[0].Y, points[1].Y));
				bounds = new RectangleF(topLeft, new SizeF(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
			}
			return bounds;
		}

		private static void GetAngleAndScaleX(Direction direction, RectangleF bounds, out float angle, out float scaleX)
		{
			angle = 0f;
			scaleX = 1f;
			// Any other direction keeps angle 0, so Transform stays identity.
			switch (direction)
			{
				case Direction.TopToBottom:
					angle = 90f;
					scaleX = bounds.Height / bounds.Width;
					break;
				case Direction.BottomToTop:
					angle = 270f;
					scaleX = bounds.Height / bounds.Width;
					break;
				case Direction.RightToLeft:
					angle = 180f;
					break;
			}
		}

		private static Matrix3x2 GetTransform(RectangleF bounds, float angle, float scaleX)
		{
			PointF center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			Matrix3x2 matrix = Matrix3x2.Identity;
			if (angle != 0f)
			{
				matrix = MatrixEx.Translate(matrix, center.X, center.Y, MatrixOrderEx.Prepend);
				matrix = MatrixEx.RotateDeg(matrix, angle, MatrixOrderEx.Prepend);
				if (scaleX != 1f)
				{
					matrix = MatrixEx.Scale(matrix, scaleX, 1f / scaleX, MatrixOrderEx.Prepend);
				}
				matrix = MatrixEx.Translate(matrix, -center.X, -center.Y, MatrixOrderEx.Prepend);
			}
			return matrix;
		}

		public virtual void Dispose()
		{
		}
	}
}
