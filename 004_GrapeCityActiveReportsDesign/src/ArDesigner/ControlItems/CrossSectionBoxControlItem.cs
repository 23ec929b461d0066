/*
 * Moves and resizes a box control that runs from a Start point in one section to an End point in
 * another, in response to designer handle drags. It also reports the box's zero-height strip
 * within the current section and the handle point being dragged. Section resolution comes from the
 * base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	internal sealed class CrossSectionBoxControlItem : CrossSectionControlItem
	{
		public CrossSectionBoxControlItem(DesignSurfaceView designSurfaceView, ISectionItem sectionItem, CrossSectionControl reportItem) :
			base(designSurfaceView, sectionItem, reportItem) { }

		public override void UpdateBounds(HitTestPoints hitTestPoint, SizeF delta)
		{
			// Left and right are sorted so that a box drawn right-to-left still resizes correctly.
			// Top stays Start.Y and bottom stays End.Y, since the two may lie in different
			// sections. Example: with Start.X 50 and End.X 10, left is 10 and right is 50, and a
			// HitMove by (5, 3) makes the new Start.X 15.
			var left = Math.Min(Control.Start.X, Control.End.X);
			var right = Math.Max(Control.Start.X, Control.End.X);
			var top = Control.Start.Y;
			var bottom = Control.End.Y;

			switch (hitTestPoint)
			{
				case HitTestPoints.HitMove:
					left += delta.Width;
					right += delta.Width;
					top += delta.Height;
					bottom += delta.Height;
					break;

				case HitTestPoints.HitBottom:
					bottom += delta.Height;
					break;

				case HitTestPoints.HitLeft:
					left += delta.Width;
					break;

				case HitTestPoints.HitLowerLeft:
					bottom += delta.Height;
					left += delta.Width;
					break;

				case HitTestPoints.HitLowerRight:
					bottom += delta.Height;
					right += delta.Width;
					break;

				case HitTestPoints.HitRight:
					right += delta.Width;
					break;

				case HitTestPoints.HitTop:
					top += delta.Height;
					break;

				case HitTestPoints.HitUpperLeft:
					left += delta.Width;
					top += delta.Height;
					break;

				case HitTestPoints.HitUpperRight:
					right += delta.Width;
					top += delta.Height;
					break;
			}

			// Each coordinate is clamped at 0, so dragging a side past the top or left edge pins
			// it there instead of going negative.
			var start = new PointF(Math.Max(left, 0), Math.Max(top, 0));
			var end = new PointF(Math.Max(right, 0), Math.Max(bottom, 0));

			// After the sort above, Start always receives the smaller X, whatever order the two
			// points had before.
			UpdateProperty<PointF>(Control, "Start", c => start);
			UpdateProperty<PointF>(Control, "End", i => end);
		}

		public override RectangleF EffectiveBoundsWithinSection
		{
			get
			{
				// This is a zero-height strip from Start.X to End.X. Setting Location keeps its
				// width and moves it to Start on the starting surface or to End.Y on the ending
				// surface; on any other surface Y stays 0.
				var result = RectangleF.FromLTRB(Control.Start.X, 0, Control.End.X, 0);

				if (CurrentSurface == StartingSurface)
					result.Location = Control.Start;
				else if (CurrentSurface == EndingSurface)
					result.Location = new PointF(result.Left, Control.End.Y);

				return result;
			}
		}

		public override PointF GetMovingPoint(HitTestPoints hitTestPoints)
		{
			// The point begins at Start and takes End's X, Y or both for right and bottom handles,
			// so HitLowerRight yields End. Any handle not listed throws.
			var point = Start;

			switch (hitTestPoints)
			{
				case HitTestPoints.HitMove:
				case HitTestPoints.HitTop:
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitUpperLeft:
					break;

				case HitTestPoints.HitBottom:
				case HitTestPoints.HitLowerLeft:
					point.Y = End.Y;
					break;

				case HitTestPoints.HitRight:
				case HitTestPoints.HitUpperRight:
					point.X = End.X;
					break;

				case HitTestPoints.HitLowerRight:
					point = End;
					break;

				default:
					throw new InvalidEnumArgumentException("hitTestPoints");
			}

			return point;
		}
	}
}
