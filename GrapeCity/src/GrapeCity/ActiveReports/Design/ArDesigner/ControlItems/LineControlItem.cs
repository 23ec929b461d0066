/*
 * Handles a line control whose geometry is its two end points (X1, Y1) and (X2, Y2). Bounds is the
 * bounding box of those points, computed by AdjustNewBounds with no handle and no delta.
 * UpdateBounds moves the end points by writing each coordinate through UpdateProperty.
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
	internal class LineControlItem : ArControlItem, ILineControlItem
	{
		public LineControlItem(ISectionItem sectionItem, Line lineItem)
			: base(sectionItem, lineItem)
		{
		}

		/// <summary>
		/// Hides the base ReportItem with the Line type; the constructor accepts only a Line, so
		/// the cast holds.
		/// </summary>
		private new Line ReportItem
		{
			get
			{
				return (Line)base.ReportItem;
			}
		}

		public PointF StartPoint
		{
			get
			{
				return new PointF(ReportItem.X1, ReportItem.Y1);
			}
		}

		public PointF EndPoint
		{
			get
			{
				return new PointF(ReportItem.X2, ReportItem.Y2);
			}
		}

		public override RectangleF Bounds
		{
			get
			{
				return AdjustNewBounds(HitTestPoints.HitNull, System.Drawing.SizeF.Empty);
			}
		}

		/// <summary>
		/// Shifts the points the handle moves, then returns their normalized bounding box. Example:
		/// start (3, 1) and end (1, 2) give X 1, Y 1, width 2, height 1. With HitPointEnd and delta
		/// (2, 0) the end becomes (3, 2), giving X 3 and width 0.
		/// </summary>
		public override RectangleF AdjustNewBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			var start = StartPoint;
			var end = EndPoint;

			switch (hitTestPoint)
			{
				case HitTestPoints.HitMove:
					start += delta;
					end += delta;
					break;
				case HitTestPoints.HitPointStart:
					start += delta;
					break;
				case HitTestPoints.HitPointEnd:
					end += delta;
					break;
			}

			return new RectangleF() { X = Math.Min(start.X, end.X), Y = Math.Min(start.Y, end.Y), Width = Math.Abs(end.X - start.X), Height = Math.Abs(end.Y - start.Y) };
		}

		/// <summary>
		/// Each coordinate is a separate UpdateProperty call whose converter reads the line's own
		/// field, so writing X1 first does not change the value computed for X2. Handles other than
		/// move, start and end leave the line unchanged.
		/// </summary>
		public override void UpdateBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			var obj = delta;
			var line = ReportItem;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitMove:
					this.UpdateProperty<float>(line, "X1", (float baseObject) => { return line.X1 + obj.Width; });
					this.UpdateProperty<float>(line, "X2", (float baseObject) => { return line.X2 + obj.Width; });
					this.UpdateProperty<float>(line, "Y1", (float baseObject) => { return line.Y1 + obj.Height; });
					this.UpdateProperty<float>(line, "Y2", (float baseObject) => { return line.Y2 + obj.Height; });
					break;
				case HitTestPoints.HitPointStart:
					this.UpdateProperty<float>(line, "X1", (float baseObject) => { return line.X1 + obj.Width; });
					this.UpdateProperty<float>(line, "Y1", (float baseObject) => { return line.Y1 + obj.Height; });
					break;
				case HitTestPoints.HitPointEnd:
					this.UpdateProperty<float>(line, "X2", (float baseObject) => { return line.X2 + obj.Width; });
					this.UpdateProperty<float>(line, "Y2", (float baseObject) => { return line.Y2 + obj.Height; });
					break;
			}
		}

		/// <summary>
		/// HitTop and HitBottom are accepted here as the start and end points, although
		/// UpdateBounds does not move the line for them.
		/// </summary>
		public override PointF GetMovingPoint(HitTestPoints hitTestPoint)
		{
			switch (hitTestPoint)
			{
				case HitTestPoints.HitPointStart:
				case HitTestPoints.HitTop:
				case HitTestPoints.HitMove:
					return StartPoint;
				case HitTestPoints.HitPointEnd:
				case HitTestPoints.HitBottom:
					return EndPoint;
				default:
					throw new InvalidEnumArgumentException("hitTestPoints");
			}
		}
	}
}
