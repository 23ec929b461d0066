namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Rows and columns of cells, written as a Word table.
	/// </summary>
	internal sealed class LayoutGrid : LayoutElement
	{
		private Length? _height;

		public LayoutGrid(Length[] columnWidths, Length[] rowHeights) : this(null, columnWidths, rowHeights, false)
		{
		}

		/// <param name="autoRowHeight">The rows grow with their content (their heights are the least ones).</param>
		public LayoutGrid(IReportItem item, Length[] columnWidths, Length[] rowHeights, bool autoRowHeight)
		{
			ReportItem = item;
			ColumnWidths = columnWidths;
			AutoRowHeight = autoRowHeight;
			foreach (var height in rowHeights)
				AddRow(height);
		}

		public Length[] ColumnWidths { get; }

		public List<LayoutRow> Rows { get; } = new List<LayoutRow>();

		public int RowCount => Rows.Count;

		public bool AutoRowHeight { get; }

		/// <summary>
		/// The grid's height is not written (the rows decide it).
		/// </summary>
		public bool IgnoreHeight { get; set; }

		/// <summary>
		/// The grid keeps its report item's size.
		/// </summary>
		public bool InheritReportItemSize { get; set; }

		public LayoutCell this[int row, int column] => Rows[row].Cells[column];

		public override Length Width
		{
			get => ColumnWidths.Aggregate(Length.Zero, (sum, w) => sum + w);
			set { }
		}

		public override Length Height
		{
			get => _height ?? Rows.Aggregate(Length.Zero, (sum, r) => sum + r.Height);
			set => _height = value;
		}

		public LayoutRow AddRow(Length height)
		{
			var row = new LayoutRow(this, height);
			Rows.Add(row);
			return row;
		}

		/// <summary>
		/// A grid of one cell at the given place and size.
		/// </summary>
		public static LayoutGrid OneCell(IReportItem item, Length left, Length top, Length width, Length height)
		{
			var grid = new LayoutGrid(item, new[] { width }, new[] { height }, false)
			{
				Left = left,
				Top = top,
			};
			return grid;
		}
	}
}
