/*
 * Builds a closed rectangle path in which each corner can be rounded on its own, and visits a
 * control tree depth-first.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GraphicsHelpers
	{
		/// <summary>
		/// Traces clockwise from the upper-left corner. Each rounded corner adds a 90-degree arc
		/// inside a 2*xradius by 2*yradius box, and each edge then runs to where the next corner
		/// starts. Example: rect (0,0,100,50), radii 10, all corners rounded: the top edge runs
		/// from (10,0) to (90,0), the upper-right arc lies in box (80,0,20,20), and the right edge
		/// runs from (100,10) to (100,40).
		/// </summary>
		internal static GraphicsPath MakeRoundedRect(RectangleF rect, float xradius, float yradius, bool round_ul, bool round_ur, bool round_lr, bool round_ll)
		{
			var path = new GraphicsPath();
			PointF p1;
			PointF p2;

			if (round_ul)
			{
				var rectangle = new RectangleF(rect.X, rect.Y, 2 * xradius, 2 * yradius);

				// The arc sweeps from 180 to 270 degrees, from the left side up to the top.
				path.AddArc(rectangle, 180, 90);
				p1 = new PointF(rect.X + xradius, rect.Y);
			}
			else
			{
				p1 = new PointF(rect.X, rect.Y);
			}

			if (round_ur)
				p2 = new PointF(rect.Right - xradius, rect.Y);
			else
				p2 = new PointF(rect.Right, rect.Y);

			path.AddLine(p1, p2);

			if (round_ur)
			{
				var rectangle = new RectangleF(rect.Right - 2 * xradius, rect.Y,
											2 * xradius, 2 * yradius);

				path.AddArc(rectangle, 270, 90);
				p1 = new PointF(rect.Right, rect.Y + yradius);
			}
			else
			{
				p1 = new PointF(rect.Right, rect.Y);
			}

			if (round_lr)
				p2 = new PointF(rect.Right, rect.Bottom - yradius);
			else
				p2 = new PointF(rect.Right, rect.Bottom);

			path.AddLine(p1, p2);

			if (round_lr)
			{
				var rectangle = new RectangleF(
					rect.Right - 2 * xradius,
					rect.Bottom - 2 * yradius,
					2 * xradius, 2 * yradius);

				path.AddArc(rectangle, 0, 90);
				p1 = new PointF(rect.Right - xradius, rect.Bottom);
			}
			else
			{
				p1 = new PointF(rect.Right, rect.Bottom);
			}

			if (round_ll)
				p2 = new PointF(rect.X + xradius, rect.Bottom);
			else
				p2 = new PointF(rect.X, rect.Bottom);

			path.AddLine(p1, p2);

			if (round_ll)
			{
				var rectangle = new RectangleF(rect.X, rect.Bottom - 2 * yradius, 2 * xradius, 2 * yradius);

				path.AddArc(rectangle, 90, 90);
				p1 = new PointF(rect.X, rect.Bottom - yradius);
			}
			else
			{
				p1 = new PointF(rect.X, rect.Bottom);
			}

			if (round_ul)
				p2 = new PointF(rect.X, rect.Y + yradius);
			else
				p2 = new PointF(rect.X, rect.Y);

			path.AddLine(p1, p2);

			// Joins the last point back to the start of the figure.
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Calls handle on a control before its children, recursively; a null control returns
		/// without any call.
		/// </summary>
		public static void VisitAllControls(this Control c, System.Action<Control> handle)
		{
			if (c == null)
				return;

			handle(c);

			foreach (Control child in c.Controls)
				child.VisitAllControls(handle);
		}
	}
}
