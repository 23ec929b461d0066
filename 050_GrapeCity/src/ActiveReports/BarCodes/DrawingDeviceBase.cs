/*
 * Lets derived barcode devices draw rotated about the center of their bounds. The constructor
 * turns the Direction into an angle and builds a rotation matrix around the bounds' center once,
 * exposing both to inheritors. RotateRectangle uses the same matrix to find the box a rectangle
 * covers after rotation. Dispose does nothing here and can be overridden.
 */
using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// Provides methods for rendering of barcodes in inheritor classes.
    /// </summary>
    public abstract class DrawingDeviceBase : IDisposable
    {
        protected const float TwipsPerInch = 1440.0F;

        private readonly float _angle;

        protected DrawingDeviceBase(Direction direction, RectangleF bounds)
        {
            // The angle must be known before GetTransform builds the matrix.
            GetAngleAndScaleX(direction, bounds, out _angle, out var scaleX);
            Transform = GetTransform(bounds, _angle, 1f);
        }

        protected Matrix3x2 Transform { get; private set; }

        protected float Angle
        {
            get { return _angle; }
        }

        /// <summary>
        /// Only two opposite corners are transformed, which is enough for the right-angle rotations
        /// this class builds. The min/max step reorders them so width and height stay non-negative.
        /// For example, bounds (0,0,40,10) rotated 90 degrees give (15,-15,10,40), with the same
        /// center (20,5).
        /// </summary>
        protected internal RectangleF RotateRectangle(RectangleF bounds)
        {
            // An identity transform means the angle is 0, so the bounds are returned unchanged.
            if (!Transform.IsIdentity)
            {
                var locationAndSize = new PointF[] { bounds.Location, new PointF(bounds.Right, bounds.Bottom) };
                MatrixEx.TransformPoints(Transform, locationAndSize);
                var start = new PointF(Math.Min(locationAndSize[0].X, locationAndSize[1].X),
                    Math.Min(locationAndSize[0].Y, locationAndSize[1].Y));
                var end = new PointF(Math.Max(locationAndSize[0].X, locationAndSize[1].X),
                    Math.Max(locationAndSize[0].Y, locationAndSize[1].Y));
                bounds = new RectangleF(start, new SizeF(end.X - start.X, end.Y - start.Y));
            }

            return bounds;
        }

        private static void GetAngleAndScaleX(Direction direction, RectangleF bounds, out float angle, out float scaleX)
        {
            // Any direction not matched below keeps angle 0 and scale 1.
            angle = 0f;
            scaleX = 1f;
            switch (direction)
            {
                case Direction.TopToBottom:
                    angle = 90;
                    // For example, bounds 40 wide and 10 tall give 0.25.
                    scaleX = bounds.Height / bounds.Width;
                    break;
                case Direction.BottomToTop:
                    angle = 270;
                    scaleX = bounds.Height / bounds.Width;
                    break;
                case Direction.RightToLeft:
                    angle = 180;
                    break;
            }
        }

        /// <summary>
        /// Prepended operations apply to points in reverse order. Points move from the center to
        /// the origin, are optionally scaled, are rotated, and are moved back, so the rotation
        /// pivots on the center. At angle 0, identity is returned whatever scaleX is.
        /// </summary>
        private static Matrix3x2 GetTransform(RectangleF bounds, float angle, float scaleX)
        {
            var center = new PointF(bounds.X + (bounds.Width / 2), bounds.Y + (bounds.Height / 2));
            var result = Matrix3x2.Identity;
            if (angle != 0)
            {
                result = MatrixEx.Translate(result, center.X, center.Y, MatrixOrderEx.Prepend);
                result = MatrixEx.RotateDeg(result, angle, MatrixOrderEx.Prepend);
                if (scaleX != 1)
                {
                    // Scaling by scaleX and 1/scaleX keeps the area unchanged.
                    result = MatrixEx.Scale(result, scaleX, 1 / scaleX, MatrixOrderEx.Prepend);
                }

                result = MatrixEx.Translate(result, -center.X, -center.Y, MatrixOrderEx.Prepend);
            }

            return result;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion
    }
}
