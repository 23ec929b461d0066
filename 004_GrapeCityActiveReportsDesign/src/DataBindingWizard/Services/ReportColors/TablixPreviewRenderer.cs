/*
 * Draws a mock tablix into a bitmap on a seven by seven grid: a corner header, three nested column
 * group levels top right, one body cell, and three nested row group levels bottom left, each level
 * with a strip of total cells. Render moves one Point offset between these regions, while each
 * region method walks its own copy. It reuses GetNode and RenderCell from the table renderer, but
 * its own row methods give every cell equal width and the label.
 */
using System.Drawing;

using Pen = System.Drawing.Pen;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
using StyleValue = GrapeCity.ActiveReports.Design.Win.Internal.StyleBinding;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal class TablixPreviewRenderer : TablePreviewRenderer
	{
		private const string BaseType = "Tablix";
		private const int RowGroups = 3;
		private const int ColumnGroups = 3;
		private const int HeaderRows = 1;
		private const int HeaderColumns = 1;
		private const int StaticRows = 1;
		private const int StaticColumns = 1;

		protected override float ScaleFactor { get; } = 1.5f;

		protected override Size InitialSize { get; } = new Size( 290, 270 );

		public TablixPreviewRenderer( StyleValues defultStyle ) : base( defultStyle )
		{
		}

		public override Bitmap Render( StyleTree styleTree )
		{
			Point offset = new Point( 1, 1 );
			// Three group levels plus four gives seven rows and columns; for a 290 by 270 preview,
			// rowHeight = 268 / 7 = 38, totalHeight = 266 and columnWidth = 288 / 7 = 41.
			int rows = RowGroups + 4;
			int columns = ColumnGroups + 4;
			int rowHeight = (PreviewSize.Height - offset.Y * 2) / rows;
			int totalWidth = PreviewSize.Width - offset.X * 2;
			int totalHeight = rowHeight * rows;
			int columnWidth = totalWidth / columns;
			Bitmap image = new Bitmap( totalWidth, totalHeight );

			IStyleNode node = null;
			styleTree?.TryFindNode( BaseType, out node );
			StyleValues values = node?.GetEvaluatedValue();
			if( values == null )
			{
				values = new StyleValues( null, null, null );
				foreach( var entry in StyleValues.Defaults )
				{
					values[ entry.Key ] = new StyleValue( entry.Key, entry.Value );
				}
			}
			// draw outer border
			using( var graphics = Graphics.FromImage( image ) )
			{
				// background
				graphics.FillRectangle( Brushes.White, new Rectangle( offset.X, offset.Y, totalWidth, totalHeight ) );
				DrawRectangle( graphics, values, totalWidth, totalHeight, offset );

				// header
				RenderHeader( graphics, ColumnGroups, RowGroups, columnWidth, rowHeight, offset, styleTree, values );

				// RenderHeader takes rows before columns, so the corner is three cells, each one
				// column wide and three rows tall; column groups start to its right.
				int headerWidth = columnWidth * 3;
				offset.Offset( headerWidth, 0 );

				// column group headers
				RenderColumnGroups( graphics, ColumnGroups, rows, columnWidth, rowHeight, offset, styleTree, values );

				// offset to display second part of the diagram
				offset.Offset( 0, 3 * rowHeight );

				// body
				RenderBody( graphics, StaticRows, StaticColumns, columnWidth, rowHeight, offset, styleTree, values );
				// The body sits at the inner corner of both group regions; shifting back by
				// headerWidth starts row groups at the left edge on the body's row.
				offset.Offset( -headerWidth, 0 );

				// row group headers
				RenderRowGroups( graphics, RowGroups, columns, columnWidth, rowHeight, offset, styleTree, values );

				graphics.Flush();
			}
			return image;
		}

		private void RenderHeader( Graphics graphics, int rows, int columns, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues, string text = null )
		{
			// rowHeight * rows makes each header cell span the full header height.
			var node = styleTree != null ? GetNode( styleTree, $"{BaseType}.{StyleTree.TablixStyleGroup.HeaderCell}" ) : null;
			RenderRow( graphics, columns, columnWidth, rowHeight * rows, offset, node, styleValues, text ?? "Header" );
		}

		private void RenderRowGroups( Graphics graphics, int groups, int columns, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues )
		{
			var groupTextStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingCell}";
			var totalTextStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingStaticCell}";
			for( int lvl = 1; lvl <= groups; lvl++ )
			{
				StyleValues vGrp, vTotal;
				if( styleTree != null )
				{
					// Each level resolves its own .LevelN node through GetNode's fallbacks; a null
					// evaluated value makes RenderCell skip the cell.
					vGrp = GetNode( styleTree, groupTextStyle, lvl, 0 ).GetEvaluatedValue();
					vTotal = GetNode( styleTree, totalTextStyle, lvl, 0 ).GetEvaluatedValue();
				}
				else
				{
					vGrp = styleValues;
					vTotal = styleValues;
				}
				// Outer levels are taller: levels 1, 2, 3 span 3, 2, 1 rows, and below each runs a
				// rightward strip of 7, 5, 3 total cells, so level 1's totals cross all seven
				// columns.
				var colspan = groups - lvl + 1;
				int rowspan = rowHeight * colspan;
				int y = offset.Y;
				// row group header place
				RenderCell( graphics, vGrp, columnWidth, rowspan, offset, $"Group {lvl}" );
				offset.Offset( 0, rowspan );
				// static place
				int bx = offset.X;
				for( int i = 0; i < columns - (lvl - 1) * 2; i++ )
				{
					// rowspan=1
					for( int j = 0; j < 1; j++ )
					{
						RenderCell( graphics, vTotal, columnWidth, rowHeight, offset, (i == 0) ? $"Total {lvl}" : null );
						offset.Offset( 0, rowHeight );
					}
					// Each inner step moved down a row, so this returns to the strip's row, one
					// column right.
					offset.Offset( columnWidth, -rowHeight );
				}
				// Back to the level's top edge, one column right of its group cell, where the next
				// level starts.
				offset.Offset( bx - offset.X + columnWidth, y - offset.Y );
			}
		}

		private void RenderColumnGroups( Graphics graphics, int groups, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues )
		{
			var groupTextStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingCell}";
			var totalTextStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingStaticCell}";
			for( int lvl = 1; lvl <= groups; lvl++ )
			{
				StyleValues vGrp, vTotal;
				if( styleTree != null )
				{
					vGrp = GetNode( styleTree, groupTextStyle, lvl, 0 ).GetEvaluatedValue();
					vTotal = GetNode( styleTree, totalTextStyle, lvl, 0 ).GetEvaluatedValue();
				}
				else
				{
					vGrp = styleValues;
					vTotal = styleValues;
				}
				// Mirror of the row groups: levels 1, 2, 3 are 3, 2, 1 columns wide, each followed
				// by a downward strip of 7, 5, 3 total cells, so level 1's totals fill the
				// rightmost column.
				var colspan = groups - lvl + 1;
				int w = columnWidth * colspan;
				int x = offset.X;
				// column group header place
				RenderCell( graphics, vGrp, w, rowHeight, offset, $"Group {lvl}" );
				offset.Offset( w, 0 );

				// static place
				int by = offset.Y;
				for( int i = 0; i < rows - (lvl - 1) * 2; i++ )
				{
					// columnspan=1
					for( int j = 0; j < 1; j++ )
					{
						RenderCell( graphics, vTotal, columnWidth, rowHeight, offset, (i == 0) ? $"Total {lvl}" : null );
						offset.Offset( columnWidth, 0 );
					}
					offset.Offset( -columnWidth, rowHeight );
				}
				// Back to the level's left edge, one row below where it started.
				offset.Offset( x - offset.X, by - offset.Y + rowHeight );
			}
		}

		private void RenderBody( Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues )
		{
			var node = styleTree != null ? GetNode( styleTree, $"{BaseType}.{StyleTree.TablixStyleGroup.BodyCell}" ) : null;
			// Both counts are 1, so the body is a single cell.
			RenderRows( graphics, columns, rows, columnWidth, rowHeight, offset, node, styleValues, "Body" );
		}

		private Point RenderRows( Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, IStyleNode node, StyleValues styleValues, string text = null )
		{
			for( int entry = 1; entry <= rows; entry++ )
			{
				// this needs no rows height in context
				RenderRow( graphics, columns, columnWidth, rowHeight, offset, node, styleValues, text );
				offset.Offset( 0, rowHeight );
			}
			return offset;
		}

		private void RenderRow( Graphics graphics, int columns, int columnWidth, int rowHeight, Point offset, IStyleNode node, StyleValues styleValues, string text = null )
		{
			for( int column = 0; column < columns; column++ )
			{
				// Evaluated per cell, falling back to the passed values when there is no node.
				var values = (node?.GetEvaluatedValue() ?? styleValues);
				RenderCell( graphics, values, columnWidth, rowHeight, offset, text );
				offset.Offset( columnWidth, 0 );
			}
		}
	}
}
