/*
 * Treats a page break as a horizontal strip across the report's print width at the control's top,
 * movable only vertically.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	internal sealed class PageBreakControlItem : ArControlItem, IPageBreakControlItem
	{
		public PageBreakControlItem(ISectionItem sectionItem, ARControl arControl)
			: base(sectionItem, arControl)
		{
		}

		public override System.Drawing.RectangleF EffectiveBoundsWithinSection
		{
			get
			{
				return new System.Drawing.RectangleF(0, this.ReportItem.Top, 0, 0);
			}
		}

		public override System.Drawing.RectangleF Bounds
		{
			get
			{
				System.Drawing.RectangleF bounds = base.Bounds;
				return new System.Drawing.RectangleF(0f, bounds.Top, this.Section.Report.PrintWidth, 0.01f);
			}
		}

		/// <summary>
		/// Ignores the handle and the horizontal delta; the inherited UpdateBounds writes this
		/// 0.01-high, full-width strip into the control's Bounds.
		/// </summary>
		public override System.Drawing.RectangleF AdjustNewBounds(HitTestPoints hitTestPoint, System.Drawing.SizeF delta)
		{
			System.Drawing.RectangleF bounds = this.Bounds;
			bounds.Y += delta.Height;
			return bounds;
		}

		public float Position
		{
			get { return this.Bounds.Top; }
		}
	}
}
