using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>
	/// A row of the sheet's grid: its top and height in inches, the page items that start in it, and per column the
	/// style a spanning item above or beside gives the cell and whether an item above spans it.
	/// </summary>
	internal sealed class LayoutRow
	{
		private readonly Dictionary<int, PageItemStyle> _styles = new Dictionary<int, PageItemStyle>();
		private readonly HashSet<int> _rowSpans = new HashSet<int>();

		public float Position { get; set; }

		public float Height { get; set; }

		public PageItemCollection PageItems { get; } = new PageItemCollection();

		public bool IsRowEmpty => PageItems.Count == 0;

		public PageItemStyle GetStyleForColumn(int column) => _styles.TryGetValue(column, out var style) ? style : PageItemStyle.Empty;

		public void SetStyleForColumn(int column, PageItemStyle style) => _styles[column] = style;

		public bool GetRowSpanForColumn(int column) => _rowSpans.Contains(column);

		public void SetRowSpanForColumn(int column, bool spanned)
		{
			if (spanned)
				_rowSpans.Add(column);
			else
				_rowSpans.Remove(column);
		}
	}
}
