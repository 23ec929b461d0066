/*
 * Maps the handle being dragged on a control to the callouts ControlLocationGlyph should draw; the
 * handle is a resize edge, a corner or the move handle. Resizing adds the dimension being changed,
 * and the handle's sides add distance callouts. A distance callout is dropped when the control
 * extends well past that section edge.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal static class DecorationHelper
	{
		public static LocationHelperType GetHelperLinesToShow(HitTestPoints point, RectangleF controlBounds, RectangleF sectionBounds)
		{
			LocationHelperType dimensions = LocationHelperType.None;
			// Top and bottom edges change only the height, and left and right edges only the
			// width; every other resize handle shows both.
			if (BehaviorsImpl.IsResize(point))
			{
				switch (point)
				{
				case HitTestPoints.HitTop:
				case HitTestPoints.HitBottom:
					dimensions |= LocationHelperType.Height;
					break;
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitRight:
					dimensions |= LocationHelperType.Width;
					break;
				default:
					dimensions |= LocationHelperType.Size;
					break;
				}
			}
			LocationHelperType others = LocationHelperType.None;
			switch (point)
			{
			case HitTestPoints.HitLeft:
			case HitTestPoints.HitUpperLeft:
			case HitTestPoints.HitLowerLeft:
				others |= LocationHelperType.Left;
				break;
			case HitTestPoints.HitRight:
			case HitTestPoints.HitUpperRight:
			case HitTestPoints.HitLowerRight:
				others |= LocationHelperType.Right;
				break;
			// Moving adds the Sides flags; the vertical switch below adds nothing for HitMove.
			case HitTestPoints.HitMove:
				others |= LocationHelperType.Sides;
				break;
			}
			switch (point)
			{
			case HitTestPoints.HitTop:
			case HitTestPoints.HitUpperLeft:
			case HitTestPoints.HitUpperRight:
				others |= LocationHelperType.Top;
				break;
			case HitTestPoints.HitBottom:
			case HitTestPoints.HitLowerLeft:
			case HitTestPoints.HitLowerRight:
				others |= LocationHelperType.Bottom;
				break;
			}
			// Tolerance is a quarter of the control's size, but at least 2. A side callout is
			// removed when the section edge lies inside the control by more than this. With width
			// 12, x_4 is 3, so control left 0 and section left 4 removes Left, while section left
			// 2 keeps it.
			float x_4 = (float)Math.Max(controlBounds.Width / 4f, 2f);
			float y_4 = (float)Math.Max(controlBounds.Height / 4f, 2f);
			if ((others & LocationHelperType.Left) != LocationHelperType.None && sectionBounds.Left > controlBounds.Left + x_4)
			{
				others &= ~LocationHelperType.Left;
			}
			if ((others & LocationHelperType.Top) != LocationHelperType.None && sectionBounds.Top > controlBounds.Top + y_4)
			{
				others &= ~LocationHelperType.Top;
			}
			if ((others & LocationHelperType.Right) != LocationHelperType.None && sectionBounds.Right < controlBounds.Right - x_4)
			{
				others &= ~LocationHelperType.Right;
			}
			if ((others & LocationHelperType.Bottom) != LocationHelperType.None && sectionBounds.Bottom < controlBounds.Bottom - y_4)
			{
				others &= ~LocationHelperType.Bottom;
			}
			return dimensions | others;
		}
	}
}
