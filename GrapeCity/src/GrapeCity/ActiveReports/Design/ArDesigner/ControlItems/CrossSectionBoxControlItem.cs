/*
 * Handles a box-shaped control that spans sections, whose geometry is the two corner points Start
 * and End rather than one Bounds rectangle. UpdateBounds moves the edges the handle touches and
 * writes the new corners back as two property updates. EffectiveBoundsWithinSection gives a
 * zero-height marker for the section being drawn, and GetMovingPoint picks the dragged point from
 * Start and End.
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
	internal sealed class CrossSectionBoxControlItem : CrossSectionControlItem
	{
		public CrossSectionBoxControlItem(DesignSurfaceView designSurfaceView, ISectionItem sectionItem, CrossSectionControl crossSectionControl)
			: base(designSurfaceView, sectionItem, crossSectionControl)
		{
		}

		/// <summary>
		/// Left and right are taken as the smaller and larger X, so after any update Start.X holds
		/// the minimum; top and bottom come straight from Start.Y and End.Y. Example: Start (2, 1),
		/// End (1, 3), HitRight with delta width 0.5 gives left 1 and right 2.5, so Start becomes
		/// (1, 1) and End (2.5, 3).
		/// </summary>
		public override void UpdateBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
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

			// Each coordinate is clamped at zero, so dragging a left edge at 1 by -2 stores 0
			// rather than -1.
			System.Drawing.PointF start = new System.Drawing.PointF(
				Math.Max(left, 0),
				Math.Max(top, 0));
			System.Drawing.PointF end = new System.Drawing.PointF(
				Math.Max(right, 0),
				Math.Max(bottom, 0));

			this.UpdateProperty<System.Drawing.PointF>(Control, "Start", (System.Drawing.PointF baseObject) => { return start; });
			this.UpdateProperty<System.Drawing.PointF>(Control, "End", (System.Drawing.PointF baseObject) => { return end; });
		}

		/// <summary>
		/// A zero-height rectangle whose width is End.X minus Start.X. It sits at Start on the
		/// starting section, at (Start.X, End.Y) on the ending section, and at top 0 elsewhere.
		/// When both surfaces are the same, the starting case wins.
		/// </summary>
		public override System.Drawing.RectangleF EffectiveBoundsWithinSection
		{
			get
			{
				System.Drawing.RectangleF value = System.Drawing.RectangleF.FromLTRB(Control.Start.X, 0, Control.End.X, 0);
				
				if (CurrentSurface == StartingSurface)
				{
					value.Location = this.Control.Start;
				}
				else if (CurrentSurface == EndingSurface)
				{
					value.Location = new System.Drawing.PointF(value.Left, this.Control.End.Y);
				}
				return value;
			}
		}

		/// <summary>
		/// HitLowerRight gives End; HitRight and HitUpperRight take End.X, and HitBottom and
		/// HitLowerLeft take End.Y. The remaining listed handles keep Start.
		/// </summary>
		public override PointF GetMovingPoint(HitTestPoints hitTestPoint)
		{
			PointF p = Start;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitRight:
				case HitTestPoints.HitUpperRight:
					p.X = End.X;
					return p;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitLowerLeft:
					p.Y = End.Y;
					return p;
				case HitTestPoints.HitLowerRight:
					p = End;
					return p;
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitTop:
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitMove:
					return p;
			}
			throw new InvalidEnumArgumentException("hitTestPoints");
		}
	}
}
