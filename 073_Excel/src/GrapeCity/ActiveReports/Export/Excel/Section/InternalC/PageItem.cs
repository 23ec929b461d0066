using System.Drawing;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>
	/// One thing of a report page as the Excel export places it on the sheet's grid: its bounds in inches, its
	/// style and border, and the layout row and column whose cell it starts in.
	/// </summary>
	internal abstract class PageItem
	{
		internal LayoutRow parentRow;
		internal LayoutColumn parentColumn;

		protected PageItem(RectangleF bounds, PageItemStyle style)
		{
			Bounds = bounds;
			Style = style;
		}

		public RectangleF Bounds { get; set; }

		public PageItemStyle Style { get; set; }

		public Border Border { get; set; }

		/// <summary>Set for the items of a table cell, which keep their cell as one merged area.</summary>
		public bool ForceMergeCell { get; set; }

		/// <summary>Items that only colour their area may lie under others.</summary>
		public virtual bool IsOverlapPermitted => IsBackColor;

		public virtual bool IsBackColor => false;

		public virtual bool IsTextRecord => false;
	}
}
