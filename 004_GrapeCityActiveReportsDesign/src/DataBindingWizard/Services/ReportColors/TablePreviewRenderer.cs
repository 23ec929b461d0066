/*
 * Draws a fixed mock table into a bitmap to preview a style tree's table styles: a header row,
 * three group header rows, three detail rows, three group footer rows in reverse level order and a
 * footer row. Render threads one Point offset through the band methods, each drawing its rows and
 * returning the offset moved below them. Bands resolve style nodes through GetNode's chain of
 * fallbacks, and RenderRows picks alternating values per row before RenderRow lays out three cells
 * with the label in the middle one.
 */
using System.Drawing;

using GrapeCity.ActiveReports.PageReportModel;

using Pen = System.Drawing.Pen;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
using StyleValue = GrapeCity.ActiveReports.Design.Win.Internal.StyleBinding;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal class TablePreviewRenderer : BasePreviewRenderer
	{
		private const string BaseType = "Table";
		/// <summary>
		/// Must match the rows Render draws, 1 + 3 + 3 + 3 + 1 = 11, since rowHeight is derived by
		/// dividing by it.
		/// </summary>
		private const int Rows = 11;
		private const int Groups = 3;
		private const int Columns = 3;
		private const int DetailsRows = 3;

		protected override Size InitialSize { get; } = new Size( 290, 380 );

		public TablePreviewRenderer( StyleValues defaultStyle ) : base( defaultStyle )
		{
		}

		public override Bitmap Render( StyleTree styleTree )
		{
			Point offset = new Point( 1, 1 );
			// For a 290 by 380 preview: rowHeight = 378 / 11 = 34 by integer division, totalWidth
			// = 288, totalHeight = 374, and columnWidth = 288 - 2 * 34 = 220, leaving two square
			// side columns.
			int rowHeight = (PreviewSize.Height - offset.Y * 2) / Rows;
			int totalWidth = PreviewSize.Width - offset.X * 2;
			int totalHeight = rowHeight * Rows;
			int columnWidth = totalWidth - rowHeight * 2;
			Bitmap image = new Bitmap( PreviewSize.Width, PreviewSize.Height );

			IStyleNode node = null;
			// Table-level values style the outer border and any row whose node is null; with no
			// tree or Table node, all defaults are copied in, so values is never null afterwards.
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

				// headers
				offset = RenderHeader( graphics, columns: Groups, rows: 1, columnWidth, rowHeight, offset, styleTree, values );

				// group headers
				offset = RenderGroupHeaders( graphics, columns: Groups, groups: Groups, rows: 1, columnWidth, rowHeight, offset, styleTree, values );

				// details rows
				offset = RenderDetails( graphics, columns: Groups, rows: DetailsRows, columnWidth, rowHeight, offset, styleTree, values );

				// group footers
				offset = RenderGroupFooters( graphics, columns: Groups, groups: Groups, rows: 1, columnWidth, rowHeight, offset, styleTree, values );

				// footers
				offset = RenderFooter( graphics, columns: Groups, rows: 1, columnWidth, rowHeight, offset, styleTree, values );

				graphics.Flush();
			}
			return image;
		}

		protected void RenderCell( Graphics graphics, StyleValues cellStyle, int width, int height, Point offset, string content = null )
		{
			// A null style leaves the cell blank with no border.
			if( cellStyle == null )
				return;
			DrawRectangle( graphics, cellStyle, width, height, offset );
			if( !string.IsNullOrEmpty( content ) )
			{
				// Text bounds are one pixel narrower and shorter than the cell, e.g. 219 by 33 for
				// a 220 by 34 cell.
				var bounds = new Rectangle( offset, new Size( width - 1, height - 1 ) );
				RenderText( graphics, content, bounds, cellStyle );
			}
		}

		/// <summary>
		/// Tries ever broader names: with alter &gt; 0 the prefix itself; then, for level &gt; 0,
		/// the prefix with a .LevelN suffix, or for level 0 the prefix itself; then the base type
		/// before the first dot, which every caller's prefix has; then the tree root. For example,
		/// GroupingHeaderCell at level 2 tries 'Table.GroupingHeaderCell.Level2', then 'Table'.
		/// </summary>
		protected IStyleNode GetNode( StyleTree tree, string styleNamePrefix, int level = 0, int alter = 0 )
		{
			if( tree == null )
				return null;
			IStyleNode node = null;
			// exact alter
			if( alter > 0 && tree.TryFindNode( styleNamePrefix, out node ) )
			{
				return node;
			}
			// alter 0 or fallback from alters
			if( level > 0 && tree.TryFindNode( $"{styleNamePrefix}.Level{level}", out node ) )
			{
				return node;
			}
			// exact level 0 or hack to get proper node for multiple alters from lvl0 to alter0
			// or fallback to root
			if( node == null && level == 0 && tree.TryFindNode( styleNamePrefix, out node ) )
			{
				return node;
			}
			// base style Header instead of FooterCell
			if( node == null && (tree.TryFindNode( styleNamePrefix.Substring( 0, styleNamePrefix.IndexOf( "." ) ), out node )) )
			{
				return node;
			}
			// fallback to root element
			return node ?? tree.Root;
		}

		private Point RenderHeader( Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues, IStyleNode node = null, string text = null )
		{
			// Group bands pass their own node and label, so only the top header looks up
			// HeaderCell.
			if( node == null )
				node = GetNode( styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.HeaderCell}" );
			return RenderRows( graphics, columns, rows, columnWidth, rowHeight, offset, node, styleValues, text ?? "Header" );
		}

		private Point RenderFooter( Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues, IStyleNode node = null, string text = null )
		{
			if( node == null )
				node = GetNode( styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.FooterCell}" );
			return RenderRows( graphics, columns, rows, columnWidth, rowHeight, offset, node, styleValues, text ?? "Footer" );
		}

		private Point RenderDetails( Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues )
		{
			var detailNode = GetNode( styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.DetailsCell}" );
			return RenderRows( graphics, columns, rows, columnWidth, rowHeight, offset, detailNode, styleValues, "Details" );
		}

		private Point RenderGroupHeaders( Graphics graphics, int columns, int groups, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues )
		{
			// Headers open levels 1 to groups and RenderGroupFooters closes them in reverse,
			// mirroring nesting.
			for( int lvl = 1; lvl <= groups; lvl++ )
			{
				var grpHeaderNode = GetNode( styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.GroupingHeaderCell}", lvl );
				offset = RenderHeader( graphics, columns, rows, columnWidth, rowHeight, offset, styleTree, styleValues, grpHeaderNode, $"Group {lvl} Header" );
			}
			return offset;
		}

		private Point RenderGroupFooters( Graphics graphics, int columns, int groups, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleValues styleValues )
		{
			for( int lvl = groups; lvl > 0; lvl-- )
			{
				var grpHeaderNode = GetNode( styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.GroupingFooterCell}", lvl );
				offset = RenderFooter( graphics, columns, rows, columnWidth, rowHeight, offset, styleTree, styleValues, grpHeaderNode, $"Group {lvl} Footer" );
			}
			return offset;
		}

		private Point RenderRows( Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, IStyleNode node, StyleValues styleValues, string text = null )
		{
			int height = rowHeight;
			for( int entry = 1; entry <= rows; entry++ )
			{
				// A node evaluating to null makes RenderRow skip the row, though the offset still
				// advances.
				if( node != null )
				{
					if( node is IAlternatingNode alternatingNode )
					{
						styleValues = GetAlternatingStyleValues( alternatingNode, entry );
					}
					else
					{
						styleValues = node.GetEvaluatedValue();
					}
				}
				// this needs no rows height in context
				RenderRow( graphics, columns, columnWidth, rowHeight, offset, styleValues, text );
				// Point is a value type, so RenderRow moved only its copy; advancing here places
				// the next row.
				offset.Offset( 0, height );
			}
			return offset;
		}

		private StyleValues GetAlternatingStyleValues( IAlternatingNode alternatingNode, int rowIndex )
		{
			int indexOfStyleValue = 1;
			// Descending, the last match wins: the smallest index of 2 or more dividing rowIndex,
			// else 1. With MaxIndex 3, rows 1, 2, 3 get 1, 2, 3 and row 6 gets 2.
			for( var index = alternatingNode.MaxIndex; index >= 2; index-- )
			{
				if( (rowIndex % index) == 0 )
				{
					indexOfStyleValue = index;
				}
			}
			return alternatingNode.GetAlternatingValues( indexOfStyleValue );
		}

		private void RenderRow( Graphics graphics, int columns, int columnWidth, int rowHeight, Point offset, StyleValues styleValues, string text = null )
		{
			if( styleValues == null )
				return;
			for( int column = 0; column < columns; column++ )
			{
				// Columns 0 and 2 are squares rowHeight wide; only column 1 gets the middle width
				// and the label.
				int width = column == 1 ? columnWidth : rowHeight;
				RenderCell( graphics, styleValues, width, rowHeight, offset, column == 1 ? text : null );
				offset.Offset( width, 0 );
			}
		}

		private void RenderText( Graphics graphics, string text, Rectangle bounds, StyleValues style )
		{
			var font = FontFromStyle( style );
			var brush = GetBrush( style.Color );
			// Case-insensitive; an unparsable alignment leaves the enum's default value.
			System.Enum.TryParse( style.TextAlign, true, out TextAlign horiz );
			System.Enum.TryParse( style.VerticalAlign, true, out VerticalAlign vert );
			RenderText( graphics, text, bounds, font, brush, GetPadding( style ), horiz, vert );
		}

		private System.Windows.Forms.Padding GetPadding( StyleValues style )
		{
			// just simple padding for now
			return new System.Windows.Forms.Padding(
				LengthToPixels( style.PaddingLeft ),
				LengthToPixels( style.PaddingTop ),
				LengthToPixels( style.PaddingRight ),
				LengthToPixels( style.PaddingBottom ) );
		}
	}
}
