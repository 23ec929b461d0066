using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;

using GD = GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
    /// <summary>
    /// Adapts the imaging library's path-building calls onto a GDI+ GraphicsPath, tracking the
    /// current point itself because each GDI+ add call needs an explicit start point.
    /// </summary>
    internal class GdiPathBuilder : GD.IPath
    {
        /// <summary>
        /// Current pen position; every segment starts here and updates it, so segments added before
        /// BeginFigure start from the origin.
        /// </summary>
        PointF _prev;

        public GraphicsPath Path { get; private set; }
        public GdiPathBuilder()
        {
            Path = new GraphicsPath();
        }

        public void Dispose()
        {
			// A second Dispose call is a no-op because Path is null after the first.
			if( Path == null )
			{
				return;
            }
            
            IsClosed = true;
            FigureStarted = false;
            FigureHasSegments = false;
            Path.Dispose();
            Path = null;
			GC.SuppressFinalize( this ); // prevent the finalizer from being called
        }

        public void SetFillMode( GD.FillMode fillMode )
        {
            // After Close or Dispose every mutator returns silently, so Path is never touched once
            // it may have been disposed.
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }

            Path.FillMode = ( fillMode == GD.FillMode.Winding ) ? FillMode.Winding : FillMode.Alternate;
        }

        public void BeginFigure( PointF point )
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }

            // StartFigure keeps the new figure from being joined to the end of the previous one.
            Path.StartFigure();
            _prev = new PointF( point.X, point.Y );
            FigureStarted = true;
            FigureHasSegments = false;
        }

        public void EndFigure( GD.FigureEnd figureEnd )
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }

            if( figureEnd == GD.FigureEnd.Closed )
            {
                Path.CloseFigure();
            }
            FigureStarted = false;
            FigureHasSegments = false;
        }

        public void CancelFigure()
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }
            // Throws only while the builder is open; after Close the call is ignored.
            throw new NotImplementedException();
        }

        public void Close()
        {
            // Close leaves Path alive for GetBounds and drawing; only Dispose releases it.
            _prev = PointF.Empty;
            IsClosed = true;
            FigureStarted = false;
            FigureHasSegments = false;
        }

        public RectangleF GetBounds()
        {
            if( Path == null )
            {
                return RectangleF.Empty;
            }

            RectangleF r = Path.GetBounds();
            return new RectangleF( r.X, r.Y, r.Width, r.Height );
        }

        public RectangleF GetBounds( Matrix3x2 m )
        {
            if( Path == null )
            {
                return RectangleF.Empty;
            }

            // Matrix3x2 maps to GDI+ as (M11, M12, M21, M22, dx = M31, dy = M32), the same
            // row-vector layout.
            using( var matrix = new Matrix( m.M11, m.M12, m.M21, m.M22, m.M31, m.M32 ) )
            {
                RectangleF r = Path.GetBounds( matrix );
                return new RectangleF( r.X, r.Y, r.Width, r.Height );
            }
        }

        /// <summary>
        /// Add arc from the SVG spec: https://www.w3.org/TR/SVG11/implnote.html#ArcOutOfRangeParameters
        /// see also implementation in Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder.AddArcImpl
        /// </summary>
        public void AddArc( GD.ArcSegment arcSegment )
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }
            float x0 = _prev.X;
            float y0 = _prev.Y;
            float x = arcSegment.Point.X;
            float y = arcSegment.Point.Y;

            // If the endpoints (x, y) and (x0, y0) are identical, then this
            // is equivalent to omitting the elliptical arc segment entirely
            if( Math.Abs( x0 - x ) < 0.0001f && Math.Abs( y0 - y ) < 0.0001f )
                return;

            // Negative radii are taken by absolute value, as SVG does.
            float rx = Math.Abs( arcSegment.Size.Width );
            float ry = Math.Abs( arcSegment.Size.Height );

            // If rx = 0 or ry = 0 then this arc is treated as a straight line segment joining the endpoints
            if( rx < 0.0001f || ry < 0.0001f )
            {
                AddLine( arcSegment.Point );
                return;
            }


            // Half the chord, rotated into the ellipse's axis frame to give (x1, y1), the
            // midpoint-relative start point.
            float k1 = ( x0 - x ) / 2;
            float k2 = ( y0 - y ) / 2;
            float theta = arcSegment.RotationAngle * ( float )Math.PI / 180f;
            float sinTheta = ( float )Math.Sin( theta );
            float cosTheta = ( float )Math.Cos( theta );

            float x1 = k1 * cosTheta + k2 * sinTheta;
            float y1 = k2 * cosTheta - k1 * sinTheta;

            float x1Squared = x1 * x1;
            float y1Squared = y1 * y1;
            float rx2 = rx * rx;
            float ry2 = ry * ry;

            // r > 1 means the ellipse cannot reach both endpoints; for example a chord of 10 with
            // rx = ry = 2 gives r = 6.25, so the radii grow by sqrt(r) = 2.5 to 5 and the center
            // falls on the chord midpoint.
            float r = x1Squared / rx2 + y1Squared / ry2;

            // Ensure radii are large enough
            bool largeArc = arcSegment.ArcSize == GD.ArcSize.Large;
            bool sweep = arcSegment.SweepDirection == GD.SweepDirection.Clockwise;

            float x0_;
            float y0_;
            if( r > 1.0f ) // if rx and ry are too small to allow for a solution, scale them up
            {
                r = ( float )Math.Sqrt( r );
                rx *= r;
                ry *= r;

                x0_ = 0;
                y0_ = 0;
            }
            else
            {
                // Of the two candidate centers, the flag pair picks one: equal large-arc and sweep
                // flags take the negative root.
                float sign = ( largeArc == sweep ) ? -1 : 1;
                float tmp = ( x1Squared * ry2 + y1Squared * rx2 );
                // Max(0, ...) stops rounding from producing a tiny negative value and a NaN square
                // root.
                float k = sign * ( float )Math.Sqrt( Math.Max( 0f, ( rx2 * ry2 - tmp ) / tmp ) );

                // center offset in the rotated coordinate system
                x0_ = k * rx * y1 / ry;
                y0_ = -k * ry * x1 / rx;
            }

            // center vec
            float cx = ( x0 + x ) / 2 + x0_ * cosTheta - y0_ * sinTheta;
            // Rotate the center offset back and add the chord midpoint.
            float cy = ( y0 + y ) / 2 + x0_ * sinTheta + y0_ * cosTheta;

            // startAngle
            float startAngle = ( float )Math.Atan2( ( y1 - y0_ ) / ry, ( x1 - x0_ ) / rx );
            // endAngle
            float endAngle = ( float )Math.Atan2( ( -y1 - y0_ ) / ry, ( -x1 - x0_ ) / rx );

            // adjust the sweep angle to the sweep direction
            float sweepAngle = endAngle - startAngle;
            // if clocklwise draw add 2 PI
            if( sweep ) {
                // The raw difference lies in (-2π, 2π); fold it so its sign matches the sweep
                // direction, positive for clockwise.
                if( sweepAngle < 0 ) {
                    sweepAngle += 2 * ( float )Math.PI;
                }
            } else {
                if( sweepAngle > 0 ) {
                    sweepAngle -= 2 * ( float )Math.PI;
                }

            }

            // how many arcs of at most 60 degrees are needed
            int numSegments = ( int )( Math.Abs( sweepAngle * 3 / ( float )Math.PI ) + 0.9999f );
            // Only reachable when the sweep angle is zero.
            if( numSegments == 0 )
            {
                AddLine( arcSegment.Point );
                return;
            }
            int numSegments_ = numSegments - 1;

            // splitting the arc into several sections of at most 60 degrees (Bezier approximation loses accuracy at larger angles)
            // because we use Bezier to approximate the arc
            float eachSweepAngle = sweepAngle / numSegments;
            // Standard cubic control length for an arc of angle a: 4/3 · tan(a/4), scaled by the
            // radii below.
            float tan = ( float )Math.Tan( eachSweepAngle * 0.25f ) * 4 / 3;

            // using Bezier curves to approximate the arcs
            float sinStartAngle = ( float )Math.Sin( startAngle );
            float cosStartAngle = ( float )Math.Cos( startAngle );

            for( int i = 0; i < numSegments; i++ ) {
                // Calculates the angle of each zoning point, and uses the endAngle obtained above as the end
                if( i < numSegments_ )
                {
                    startAngle += eachSweepAngle;
                    sweepAngle -= eachSweepAngle;
                }
                else
                {
                    // The last segment snaps to endAngle and the exact end point, so rounding
                    // cannot leave a gap before the next segment.
                    startAngle = endAngle;
                    if( sweepAngle != eachSweepAngle )
                    {
                        tan = ( float )Math.Tan( sweepAngle * 0.25f ) * 4 / 3;
                    }
                }

                // Calculate the position of the control point
                float sinEndAngle = ( float )Math.Sin( startAngle );
                float cosEndAngle = ( float )Math.Cos( startAngle );

                // Calculate the end vector of each zoning point
                float endX;
                float endY;
                if( i < numSegments_ )
                {
                    endX = ( cosTheta * rx * cosEndAngle - sinTheta * ry * sinEndAngle ) + cx;
                    endY = ( sinTheta * rx * cosEndAngle + cosTheta * ry * sinEndAngle ) + cy;
                }
                else
                {
                    endX = x;
                    endY = y;
                }

                // Start control point: tangent at the segment's start angle, scaled by the control
                // length.
                var fix = ( -cosTheta * rx * sinStartAngle - sinTheta * ry * cosStartAngle ) * tan;
                var fiy = ( -sinTheta * rx * sinStartAngle + cosTheta * ry * cosStartAngle ) * tan;

                var eix = ( cosTheta * rx * sinEndAngle + sinTheta * ry * cosEndAngle ) * tan;
                var eiy = ( sinTheta * rx * sinEndAngle - cosTheta * ry * cosEndAngle ) * tan;

                // x0, y0 now hold the previous segment's end, which the AddBezier call also takes
                // as its start via _prev.
                AddBezier( new PointF( x0 + fix, y0 + fiy ), new PointF( endX + eix, endY + eiy ), new PointF( endX, endY ) );

                sinStartAngle = sinEndAngle;
                cosStartAngle = cosEndAngle;
                x0 = endX;
                y0 = endY;
            }
        }
        public void AddLine( PointF pointTo )
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }
            FigureHasSegments = true;
            // The second argument assigns _prev before the call, so the line runs from the old
            // point to pointTo.
            Path.AddLine( _prev, _prev = pointTo);
        }

        public void AddBezier( PointF p1, PointF p2, PointF endPoint )
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }
            FigureHasSegments = true;
            Path.AddBezier( _prev, p1, p2, _prev = endPoint );
        }

        public void AddQuadraticBezier( PointF p1, PointF endPoint )
        {
            if( IsClosed ) // if path is already closed, disallow further changes to paths and fillmode
            {
                return;
            }
            FigureHasSegments = true;
            // Quadratic to cubic: each cubic control point lies two thirds of the way from an
            // endpoint to the quadratic control point.
            PointF controlPoint1 = new PointF( ( p1.X - _prev.X ) * 2f / 3.0f + _prev.X, ( p1.Y - _prev.Y ) * 2f / 3.0f + _prev.Y );
            PointF controlPoint2 = new PointF(
                 endPoint.X + ( 2.0f / 3.0f ) * ( p1.X - endPoint.X ),
                 endPoint.Y + ( 2.0f / 3.0f ) * ( p1.Y - endPoint.Y ) );
            Path.AddBezier( _prev, controlPoint1, controlPoint2, endPoint );
            _prev = endPoint;
        }

        public bool IsClosed { get; private set; }

        public bool FigureStarted { get; private set; }

        public bool FigureHasSegments { get; private set; }

        ~GdiPathBuilder()
        {
            // Only the GraphicsPath is released; Dispose suppresses this finalizer.
            Path?.Dispose();
        }
    }
}
