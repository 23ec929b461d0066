namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	/// <summary>
	/// A layout grid as a Word table of fixed column widths, indented to the grid's left edge: each row at its height
	/// (the least one where the rows grow), each cell with its element (a cell always ends with a paragraph), its
	/// background and borders.
	/// </summary>
	internal static class TableRenderer
	{
		public static IEnumerable<OpenXmlElement> Render(LayoutGrid grid, PageRenderContext context)
		{
			var table = new Table();
			var properties = new TableProperties(
				new TableWidth { Width = grid.Width.ToDocxTwips(), Type = TableWidthUnitValues.Dxa },
				new TableIndentation { Width = int.Parse(grid.Left.ToDocxTwips()), Type = TableWidthUnitValues.Dxa },
				new TableLayout { Type = TableLayoutValues.Fixed },
				new TableCellMarginDefault(
					new TopMargin { Width = "0", Type = TableWidthUnitValues.Dxa },
					new TableCellLeftMargin { Width = 0, Type = TableWidthValues.Dxa },
					new BottomMargin { Width = "0", Type = TableWidthUnitValues.Dxa },
					new TableCellRightMargin { Width = 0, Type = TableWidthValues.Dxa }));
			if (grid.Style != null && (grid.Override == null || !grid.Override.NoBorders))
			{
				var borders = Borders(new TableBorders(), grid.Style);
				if (borders.HasChildren)
					properties.TableBorders = borders;
			}
			table.AppendChild(properties);
			table.AppendChild(new TableGrid(grid.ColumnWidths.Select(w => new GridColumn { Width = w.ToDocxTwips() })));
			foreach (var row in grid.Rows)
			{
				var tableRow = new TableRow(new TableRowProperties(new TableRowHeight
				{
					Val = (uint)System.Math.Max(0, int.Parse(row.Height.ToDocxTwips())),
					HeightType = grid.AutoRowHeight ? HeightRuleValues.AtLeast : HeightRuleValues.Exact,
				}));
				for (int column = 0; column < row.Cells.Length; column++)
				{
					var cell = row.Cells[column];
					if (cell.ColumnSpan == 0)
						continue;
					tableRow.AppendChild(Cell(grid, row, column, cell, context));
				}
				table.AppendChild(tableRow);
			}
			if (!string.IsNullOrEmpty(grid.Bookmark))
			{
				var mark = ParagraphFactory.EmptyParagraph("1");
				BookmarkWriter.my(grid.Bookmark, mark);
				return new List<OpenXmlElement> { mark, table };
			}
			return new List<OpenXmlElement> { table };
		}

		private static TableCell Cell(LayoutGrid grid, LayoutRow row, int column, LayoutCell cell, PageRenderContext context)
		{
			var span = System.Math.Max(1, cell.ColumnSpan);
			var width = grid.ColumnWidths.Skip(column).Take(span).Aggregate(PageReportModel.Length.Zero, (sum, w) => sum + w);
			var properties = new TableCellProperties(new TableCellWidth { Width = width.ToDocxTwips(), Type = TableWidthUnitValues.Dxa });
			if (span > 1)
				properties.GridSpan = new GridSpan { Val = span };
			var style = cell.Style?.Style;
			if (style != null)
			{
				var background = style.BackgroundColor.HexColor();
				if (background != "auto")
					properties.Shading = new Shading { Val = ShadingPatternValues.Clear, Fill = background };
				var borders = Borders(new TableCellBorders(), style);
				if (borders.HasChildren)
					properties.TableCellBorders = borders;
				var align = (style.VerticalAlign ?? string.Empty).ToLowerInvariant();
				if (align == "middle" || align == "bottom")
					properties.TableCellVerticalAlignment = new TableCellVerticalAlignment { Val = align == "middle" ? TableVerticalAlignmentValues.Center : TableVerticalAlignmentValues.Bottom };
			}
			var tableCell = new TableCell(properties);
			var content = cell.Item == null ? new List<OpenXmlElement>() : ItemRenderer.Render(cell.Item, context).ToList();
			if (cell.Item is LayoutElement element && element.ReportItem is ITextItem && content.FirstOrDefault() is Paragraph paragraph && paragraph.ParagraphProperties != null)
				paragraph.ParagraphProperties.ParagraphBorders = null; // the cell draws the text box's borders
			if (cell.Style != null && cell.Style.PaddingBottom.IsValid && !cell.Style.PaddingBottom.IsUndefined && cell.Style.PaddingBottom.ToTwips() > 0)
				content.AddRange(ParagraphFactory.EmptyParagraphs((int)cell.Style.PaddingBottom.ToTwips()));
			if (!(content.LastOrDefault() is Paragraph))
				content.Add(ParagraphFactory.EmptyParagraph("1"));
			tableCell.Append(content);
			return tableCell;
		}

		private static T Borders<T>(T borders, IStyle style) where T : OpenXmlCompositeElement
		{
			borders.Append(new OpenXmlElement[]
			{
				TextRenderer.Border<TopBorder>(BorderStyles.GetTopBorderStyle(style), style.TopBorderWidth, style.TopBorderColor, style),
				TextRenderer.Border<LeftBorder>(BorderStyles.GetLeftBorderStyle(style), style.LeftBorderWidth, style.LeftBorderColor, style),
				TextRenderer.Border<BottomBorder>(BorderStyles.GetBottomBorderStyle(style), style.BottomBorderWidth, style.BottomBorderColor, style),
				TextRenderer.Border<RightBorder>(BorderStyles.GetRightBorderStyle(style), style.RightBorderWidth, style.RightBorderColor, style),
			}.Where(b => b != null));
			return borders;
		}
	}
}
