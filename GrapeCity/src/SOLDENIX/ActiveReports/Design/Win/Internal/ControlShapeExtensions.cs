/*
 * Builds rounded-rectangle paths and walks control trees. MakeRoundedRect traces one closed figure
 * clockwise from the top-left. Each corner is either a quarter-elliptic arc with radii radiusWidth
 * by radiusHeight or a sharp corner, and straight edges join the corners. VisitAllControls applies
 * a callback to a control and to every descendant.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ControlShapeExtensions
    {
        internal static GraphicsPath MakeRoundedRect(RectangleF rectBounds, float radiusWidth, float radiusHeight, bool topLeft, bool topRight, bool bottomRight, bool bottomLeft)
        {
            var path = new GraphicsPath();
            PointF pathStartPoint;
            PointF pathEndPoint;
            // For bounds (0,0,100,50) with radii 10 by 10, this arc's box is (0,0,20,20), sweeping
            // 180° to 270°, and the top edge starts at (10,0). Radii are used as given, so a
            // radius over half the side makes the arc boxes overlap.
            if (topLeft)
            {
                var corner = new RectangleF(rectBounds.X, rectBounds.Y, 2 * radiusWidth, 2 * radiusHeight);
                path.AddArc(corner, 180, 90);
                pathStartPoint = new PointF(rectBounds.X + radiusWidth, rectBounds.Y);
            }
            else
            {
                pathStartPoint = new PointF(rectBounds.X, rectBounds.Y);
            }
            // With a rounded top-right corner, the top edge stops at (90,0) in the example.
            // Otherwise it runs to (100,0).
            pathEndPoint = topRight ? new PointF(rectBounds.Right - radiusWidth, rectBounds.Y) : new PointF(rectBounds.Right, rectBounds.Y);
            path.AddLine(pathStartPoint, pathEndPoint);
            if (topRight)
            {
                // Box (80,0,20,20), sweeping 270° to 360°. The right edge then starts at (100,10).
                var corner = new RectangleF(rectBounds.Right - 2 * radiusWidth, rectBounds.Y, 2 * radiusWidth, 2 * radiusHeight);
                path.AddArc(corner, 270, 90);
                pathStartPoint = new PointF(rectBounds.Right, rectBounds.Y + radiusHeight);
            }
            else
            {
                pathStartPoint = new PointF(rectBounds.Right, rectBounds.Y);
            }
            // Right edge, from (100,10) to (100,40) when both right corners are rounded.
            pathEndPoint = bottomRight ? new PointF(rectBounds.Right, rectBounds.Bottom - radiusHeight) : new PointF(rectBounds.Right, rectBounds.Bottom);
            path.AddLine(pathStartPoint, pathEndPoint);
            if (bottomRight)
            {
                // Box (80,30,20,20), sweeping 0° to 90°. The bottom edge then starts at (90,50)
                // and runs leftward.
                var corner = new RectangleF(rectBounds.Right - 2 * radiusWidth, rectBounds.Bottom - 2 * radiusHeight, 2 * radiusWidth, 2 * radiusHeight);
                path.AddArc(corner, 0, 90);
                pathStartPoint = new PointF(rectBounds.Right - radiusWidth, rectBounds.Bottom);
            }
            else
            {
                pathStartPoint = new PointF(rectBounds.Right, rectBounds.Bottom);
            }
            pathEndPoint = bottomLeft ? new PointF(rectBounds.X + radiusWidth, rectBounds.Bottom) : new PointF(rectBounds.X, rectBounds.Bottom);
            path.AddLine(pathStartPoint, pathEndPoint);
            if (bottomLeft)
            {
                // Box (0,30,20,20), sweeping 90° to 180°. The left edge then runs up from (0,40).
                var corner = new RectangleF(rectBounds.X, rectBounds.Bottom - 2 * radiusHeight, 2 * radiusWidth, 2 * radiusHeight);
                path.AddArc(corner, 90, 90);
                pathStartPoint = new PointF(rectBounds.X, rectBounds.Bottom - radiusHeight);
            }
            else
            {
                pathStartPoint = new PointF(rectBounds.X, rectBounds.Bottom);
            }
            // The left edge ends at (0,10) when the top-left corner is rounded, which meets the
            // start of the first arc.
            pathEndPoint = topLeft ? new PointF(rectBounds.X, rectBounds.Y + radiusHeight) : new PointF(rectBounds.X, rectBounds.Y);
            path.AddLine(pathStartPoint, pathEndPoint);
            // Joins the last point back to the figure's start.
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Pre-order and recursive: the visitor sees a parent before its children. A null control
        /// does nothing.
        /// </summary>
        public static void VisitAllControls(this Control control, Action<Control> visitor)
        {
            if (control == null)
                return;

            visitor(control);
            foreach (Control childControl in control.Controls)
                childControl.VisitAllControls(visitor);
        }
    }
}
