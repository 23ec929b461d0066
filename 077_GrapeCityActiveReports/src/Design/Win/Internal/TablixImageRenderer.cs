/*
 * Draws a preview bitmap of a tablix on a 7 by 7 grid of equal cells, filling each cell through
 * RenderCell with a style value looked up in the StyleTree. Render sizes the grid from PreviewSize
 * and draws the outer frame. It then places a header block in the top-left 3 by 3 corner, column
 * groups to its right, one body cell below those, and row groups under the header. One Point marks
 * each region's origin; because Point is a struct, the helpers only move their own copy.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixImageRenderer : TableRenderer
	{
		private const string BaseType = "Tablix";
		private const int RowGroups = 3;
		private const int ColumnGroups = 3;
		private const int HeaderRows = 1;
		private const int HeaderColumns = 1;
		private const int StaticRows = 1;
		private const int StaticColumns = 1;

		protected override float ScaleFactor { get; } = 1.5f;
		protected override Size InitialSize { get; } = new Size(290, 270);

		public TablixImageRenderer(StyleValueSet renderer) : base(renderer)
		{}
		
		public override Bitmap Render(StyleTree visualization)
		{
			// Without a tree, or a node for the Tablix base type, no bitmap is made and null is
			// returned.
			if (visualization == null || !visualization.TryFindNode(BaseType, out IStyleNode rootNode))
			{
				return null;
			}

			var startLocation = new Point(1, 1);

			var rowCnt = 7;
			var colCnt = 7;
			// Integer division splits the height, less one pixel of margin top and bottom, into
			// seven rows, and imgHeight drops the remainder: a height of 270 would give 38 per row
			// and 266 in all.
			var cellHeight = (PreviewSize.Height - startLocation.Y * 2) / rowCnt; 
			var cellWidth = PreviewSize.Width - startLocation.X * 2;
			var imgHeight = cellHeight * rowCnt;
			// This is the width of one column: the inner width split into seven.
			var cellRowHeight = cellWidth / colCnt;

			var bitmap = new Bitmap(cellWidth, imgHeight);
			using (var g = Graphics.FromImage(bitmap))
			{
				g.FillRectangle(Brushes.White, new Rectangle(startLocation.X, startLocation.Y, cellWidth, imgHeight));

				var rootValue = rootNode.GetEvaluatedValue();
				DrawRectangle(g, rootValue, cellWidth, imgHeight, startLocation);

				RenderHeader(g, RowGroups, ColumnGroups, cellRowHeight, cellHeight, startLocation, visualization);
				// The column groups start after the three header columns, and this same width is
				// taken back before the row groups are drawn.
				var sizeWidthForHeaders = cellRowHeight * ColumnGroups;
				startLocation.Offset(sizeWidthForHeaders, 0);

				RenderColumnGroups(g, ColumnGroups, rowCnt, cellRowHeight, cellHeight, startLocation, visualization);
				startLocation.Offset(0, RowGroups * cellHeight);

				RenderBody(g, HeaderRows, HeaderColumns, cellRowHeight, cellHeight, startLocation, visualization);
				startLocation.Offset(-sizeWidthForHeaders, 0);
				
				RenderRowGroups(g, RowGroups, colCnt, cellRowHeight, cellHeight, startLocation, visualization);

				g.Flush();
			}

			return bitmap;
		}

		private void RenderHeader(Graphics graphics, int headerRows, int headerColumns,
			int width, int height, Point location, StyleTree visualization, string text = null)
		{
			var tablixCellNode = GetNode(visualization, $"{BaseType}.{StyleTree.TablixStyleGroup.HeaderCell}", 0, 0);
			// The header is one row of headerColumns cells, each headerRows rows tall, so it fills
			// a 3 by 3 block.
			RenderRow(graphics, headerColumns, width, height * headerRows, location, visualization, tablixCellNode, text ?? "Header");
		}

		private void RenderRowGroups(Graphics graphics, int rowGroupingRows, int columnCnt, int width, int height, Point location, StyleTree visualization)
		{
			var rowGroupingCellStyleName = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingCell}";
			var rowGroupingStaticCellStyleName = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingStaticCell}";
			for (var i = 1; i <= rowGroupingRows; ++i)
			{
				var groupCellValue = GetNode(visualization, rowGroupingCellStyleName, i, 0).GetEvaluatedValue();
				var groupStaticCellValue =
					GetNode(visualization, rowGroupingStaticCellStyleName, i, 0).GetEvaluatedValue();

				// Each deeper level is one row shorter: group 1 spans 3 rows, group 2 spans 2,
				// group 3 spans 1, and its static row lies just below.
				var groupHeight = height * (rowGroupingRows - i + 1);
				var initialY = location.Y;

				RenderCell(graphics, groupCellValue, width, groupHeight, location, $"Group {i}");
				location.Offset(0, groupHeight);

				var initialX = location.X;
				// Static cells shrink by two per level, giving 7, 5 and 3. The k loop runs once,
				// so the step down and the step up and right net one column right.
				for (var j = 0; j < columnCnt - (i - 1) * 2; ++j)
				{
					for (var k = 0; k < 1; ++k)
					{
						RenderCell(graphics, groupStaticCellValue, width, height, location,
							j == 0 ? $"Total {i}" : null);
						location.Offset(0, height);
					}

					location.Offset(width, -height);
				}

				// Returns to the level's top edge one column right of its start: after seven cells
				// X is initialX + 7w, so the offset is w - 7w = -6w.
				var groupOffsetX = width - location.X + initialX;
				var groupOffsetY = initialY - location.Y;
				location.Offset(groupOffsetX, groupOffsetY);
			}
		}

		private void RenderColumnGroups(Graphics graphics, int rowGroupingRows, int columnCnt, int width, int height, Point location, StyleTree visualization)
		{
			var columnGroupingCellStyleName = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingCell}";
			var columnGroupingStaticCellStyleName = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingStaticCell}";
			for (var i = 1; i <= rowGroupingRows; ++i)
			{
				var groupCellValue = GetNode(visualization, columnGroupingCellStyleName, i, 0).GetEvaluatedValue();
				var groupStaticCellValue =
					GetNode(visualization, columnGroupingStaticCellStyleName, i, 0).GetEvaluatedValue();

				var groupWidth = width * (rowGroupingRows - i + 1);
				var initialX = location.X;

				RenderCell(graphics, groupCellValue, groupWidth, height, location, $"Group {i}");
				location.Offset(groupWidth, 0);

				var initialY = location.Y;
				// Static cells run downward, 7, 5 and 3 of them; each pass nets one row down.
				for (var j = 0; j < columnCnt - (i - 1) * 2; ++j)
				{
					for (var k = 0; k < 1; ++k)
					{
						RenderCell(graphics, groupStaticCellValue, width, height, location,
							j == 0 ? $"Total {i}" : null);
						location.Offset(width, 0);
					}

					location.Offset(-width, height);
				}

				// Returns to the left edge one row below the level's start: after seven cells Y is
				// initialY + 7h, so the Y offset is -6h.
				var groupOffsetX = initialX - location.X;
				var groupOffsetY = initialY - location.Y + height;
				location.Offset(groupOffsetX, groupOffsetY);
			}
		}

		private void RenderBody(Graphics graphics, int bodyRows, int bodyCols, int width, int height, Point location, StyleTree visualization)
		{
			var tablixCellNode = GetNode(visualization, $"{BaseType}.{StyleTree.TablixStyleGroup.BodyCell}", 0, 0);
			RenderRows(graphics, bodyRows, bodyCols, width, height, location, visualization, tablixCellNode, "Body");
		}

		/// <summary>
		/// Stacks colCnt rows downward, each of rowCnt cells, and returns the point just below the
		/// last row.
		/// </summary>
		private Point RenderRows(Graphics graphics, int rowCnt, int colCnt, int width, int height, Point location, StyleTree visualization, IStyleNode cellNode, string text = null)
		{
			for (var i = 1; i <= colCnt; ++i)
			{
				RenderRow(graphics, rowCnt, width, height, location, visualization, cellNode, text);
				location.Offset(0, height);
			}
			
			return location;
		}

		private void RenderRow(Graphics graphics, int colCnt, int width, int height, Point location, StyleTree visualization, IStyleNode cellNode, string text = null)
		{
			for (int j = 0; j < colCnt; ++j)
			{
				var cellValue = cellNode.GetEvaluatedValue();
				RenderCell(graphics, cellValue, width, height, location, text);
				location.Offset(width, 0);
			}
		}
	}
}
