/*
 * Handles a vertical line that spans sections, held as the points Start and End. Its rectangle
 * from AdjustNewBounds always has zero width, and UpdateBounds moves one or both end points
 * depending on the handle, writing them through UpdateProperty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	[SuppressMessage("Microsoft.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed.")]
	internal class CrossSectionLineControlItem : CrossSectionControlItem
	{
		public CrossSectionLineControlItem(DesignSurfaceView designSurfaceView, ISectionItem sectionItem, CrossSectionControl crossSectionControl)
			: base(designSurfaceView, sectionItem, crossSectionControl)
		{
		}

		/// <summary>
		/// Both shifted points are computed and clamped at zero up front, and the handle decides
		/// which of them are written. Example: Start (1, 0.5) with delta (0.2, -1) becomes (1.2,
		/// 0). Hit points not listed write nothing.
		/// </summary>
		public override void UpdateBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			System.Drawing.PointF start = new System.Drawing.PointF(
				Math.Max(Control.Start.X + delta.Width, 0),
				Math.Max(Control.Start.Y + delta.Height, 0));
			System.Drawing.PointF end = new System.Drawing.PointF(
				Math.Max(Control.End.X + delta.Width, 0),
				Math.Max(Control.End.Y + delta.Height, 0));

			switch (hitTestPoint)
			{
				case HitTestPoints.HitMove:
					this.UpdateProperty<System.Drawing.PointF>(Control, "Start", (System.Drawing.PointF baseObject) => { return start; });
					this.UpdateProperty<System.Drawing.PointF>(Control, "End", (System.Drawing.PointF baseObject) => { return end; });
					break;
				case HitTestPoints.HitTop:
				case HitTestPoints.HitPointStart:
					this.UpdateProperty<System.Drawing.PointF>(Control, "Start", (System.Drawing.PointF baseObject) => { return start; });
					break;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitPointEnd:
					this.UpdateProperty<System.Drawing.PointF>(Control, "End", (System.Drawing.PointF baseObject) => { return end; });
					break;
			}
		}

		/// <summary>
		/// A zero-size rectangle at Start on the starting section, at End on the ending section,
		/// and at (Start.X, 0) on any other.
		/// </summary>
		public override System.Drawing.RectangleF EffectiveBoundsWithinSection
		{
			get
			{
				System.Drawing.RectangleF value = System.Drawing.RectangleF.FromLTRB(Control.Start.X, 0, Control.Start.X, 0);
				if (CurrentSurface == StartingSurface)
				{
					value.Location = this.Control.Start;
				}
				else if (CurrentSurface == EndingSurface)
				{
					value.Location = this.Control.End;
				}
				return value;
			}
		}

		/// <summary>
		/// Uses the left edge of Bounds for both sides, so the result has zero width. A move shifts
		/// left, top and bottom; HitTop and HitPointStart shift only top, and HitBottom and
		/// HitPointEnd shift only bottom.
		/// </summary>
		public override System.Drawing.RectangleF AdjustNewBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			System.Drawing.RectangleF bounds = this.Bounds;
			float left = bounds.Left;
			float top = bounds.Top;
			float bottom = bounds.Bottom;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitMove:
					left += delta.Width;
					top += delta.Height;
					bottom += delta.Height;
					break;
				case HitTestPoints.HitTop:
				case HitTestPoints.HitPointStart:
					top += delta.Height;
					break;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitPointEnd:
					bottom += delta.Height;
					break;
			}
			return System.Drawing.RectangleF.FromLTRB(left, top, left, bottom);
		}

		/// <summary>
		/// Start and End are the only draggable points; any other hit point throws.
		/// </summary>
		public override PointF GetMovingPoint(HitTestPoints hitTestPoint)
		{
			switch (hitTestPoint)
			{
				case HitTestPoints.HitTop:
				case HitTestPoints.HitMove:
				case HitTestPoints.HitPointStart:
					return Start;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitPointEnd:
					return End;
				default:
					throw new InvalidEnumArgumentException("hitTestPoints");
			}
		}
	}
}
