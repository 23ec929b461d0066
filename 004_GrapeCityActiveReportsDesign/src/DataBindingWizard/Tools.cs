/*
 * Holds WinForms helpers. MakeRoundedRect builds a closed outline clockwise from the top-left
 * corner, drawing each corner as an elliptical arc or a square point. Straight edges join the
 * corners, and GraphicsPath links them into one figure. VisitAllControls walks a control tree
 * depth-first, handling each parent before its children.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
    internal static class Tools
    {
        /// <summary>
        /// Each arc is drawn inside a box of 2*xradius by 2*yradius, so the radii should not exceed
        /// half the width and height or the corner arcs overlap. For example, with rect
        /// (0,0,100,40) and both radii 10, the top-left arc sits in (0,0,20,20), the top edge runs
        /// from (10,0) to (90,0), and the right edge runs from (100,10) to (100,30).
        /// </summary>
        internal static GraphicsPath MakeRoundedRect(RectangleF rect, float xradius, float yradius,
            bool round_ul, bool round_ur, bool round_lr, bool round_ll)
        {
            var result = new GraphicsPath();
            PointF point1, point2;

            if (round_ul)
            {
                var corner = new RectangleF(rect.X, rect.Y, 2 * xradius, 2 * yradius);
                // GDI+ angles run clockwise because y grows downward. Starting at 180 degrees and
                // sweeping 90 traces the corner from the left side to the top.
                result.AddArc(corner, 180, 90);
                point1 = new PointF(rect.X + xradius, rect.Y);
            }
            else point1 = new PointF(rect.X, rect.Y);

            point2 = round_ur ? new PointF(rect.Right - xradius, rect.Y) : new PointF(rect.Right, rect.Y);

            // Inside an open figure GraphicsPath joins each new segment to the end of the previous
            // one, so arcs and lines form a continuous outline.
            result.AddLine(point1, point2);

            if (round_ur)
            {
                var corner = new RectangleF(rect.Right - 2 * xradius, rect.Y, 2 * xradius, 2 * yradius);
                result.AddArc(corner, 270, 90);
                point1 = new PointF(rect.Right, rect.Y + yradius);
            }
            else point1 = new PointF(rect.Right, rect.Y);

            point2 = round_lr ? new PointF(rect.Right, rect.Bottom - yradius) : new PointF(rect.Right, rect.Bottom);

            result.AddLine(point1, point2);

            if (round_lr)
            {
                var corner = new RectangleF(rect.Right - 2 * xradius, rect.Bottom - 2 * yradius, 2 * xradius,
                    2 * yradius);
                result.AddArc(corner, 0, 90);
                point1 = new PointF(rect.Right - xradius, rect.Bottom);
            }
            else point1 = new PointF(rect.Right, rect.Bottom);

            point2 = round_ll ? new PointF(rect.X + xradius, rect.Bottom) : new PointF(rect.X, rect.Bottom);

            result.AddLine(point1, point2);

            if (round_ll)
            {
                var corner = new RectangleF(rect.X, rect.Bottom - 2 * yradius, 2 * xradius, 2 * yradius);
                result.AddArc(corner, 90, 90);
                point1 = new PointF(rect.X, rect.Bottom - yradius);
            }
            else point1 = new PointF(rect.X, rect.Bottom);

            point2 = round_ul ? new PointF(rect.X, rect.Y + yradius) : new PointF(rect.X, rect.Y);

            result.AddLine(point1, point2);

            // Closing the figure joins the final left edge back to the starting point, and any
            // later shapes added to the path begin a new figure.
            result.CloseFigure();

            return result;
        }

        public static void VisitAllControls(this Control c, Action<Control> handle)
        {
            // A null control is ignored. The handler runs on the parent first and then on each
            // child in Controls order, recursing as deep as the nesting goes.
            if (c == null) return;
            handle(c);
            foreach (Control child in c.Controls)
                child.VisitAllControls(handle);
        }
    }
}
