/*
 * Draws a sample table as a bitmap of eleven full-width rows: a header, three group header levels,
 * three detail rows, the group footers in reverse level order, and a footer. Render computes the
 * sizes and a table-wide fallback style. It then threads a Point offset through the section
 * methods, each of which returns that offset moved down past the rows it drew. Each section finds
 * its style node with GetNode, and RenderRows evaluates that node row by row, so alternating nodes
 * can vary rows. Every row has a square cell, a wide text cell and another square cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TableStylePreview : StylePreviewBase
    {
        protected override Size InitialSize { get; } = new Size(290, 380);

        private const string BaseType = "Table";
        /// <summary>
        /// Must equal the rows actually drawn: 1 header + 3 group headers + 3 details + 3 group
        /// footers + 1 footer.
        /// </summary>
        private const int Rows = 11;
        private const int Groups = 3;
        private const int Columns = 3;
        private const int DetailsRows = 3;
        /// <summary>
        /// The column that takes the remaining width and shows the label. The other columns are
        /// squares rowHeight wide.
        /// </summary>
        private const int TextColumnIndex = 1;

        public TableStylePreview(StyleCollection defaultStyle)
            : base(defaultStyle)
        { }

        public override Bitmap Render(StyleTree styleTree)
        {
            Point offset = new Point(1, 1);
            // Example for a 290x380 preview: row height (380 - 2) / 11 = 34, width 288, text
            // column 288 - 2 * 34 = 220. A row is therefore 34 + 220 + 34 = 288 pixels wide.
            var rowHeight = (PreviewSize.Height - offset.Y * 2) / Rows;
            var width = PreviewSize.Width - offset.X * 2;
            var height = rowHeight * Rows;
            var textColumnWidth = width - rowHeight * 2;
            Bitmap image = new Bitmap(PreviewSize.Width, PreviewSize.Height);
            StyleNode tableNode = null;
            styleTree?.TryFindNode(BaseType, out tableNode);
            // With no tree, no Table node or no evaluated value, the values from
            // StyleCollection.Defaults become the fallback. That fallback is used for the outer
            // border and for any section without a node.
            var styleValues = tableNode?.GetEvaluatedValue();
            if (styleValues == null)
            {
                styleValues = new StyleCollection();
                foreach (var property in StyleCollection.Defaults)
                {
                    styleValues[property.Key] = new PropertyValue(property.Key, property.Value);
                }
            }

            using (var graph = Graphics.FromImage(image))
            {
                graph.FillRectangle(Brushes.White, new Rectangle(offset.X, offset.Y, width, height));
                DrawRectangle(graph, styleValues, width, height, offset);

                // Order matters: each call starts at the offset returned by the previous one.
                offset = RenderHeader(graph, Groups, 1, textColumnWidth, rowHeight, offset, styleTree, styleValues);
                offset = RenderGroupHeaders(graph, Groups, Columns, 1, textColumnWidth, rowHeight, offset, styleTree, styleValues);
                offset = RenderDetails(graph, Columns, DetailsRows, textColumnWidth, rowHeight, offset, styleTree, styleValues);
                offset = RenderGroupFooters(graph, Columns, Groups, 1, textColumnWidth, rowHeight, offset, styleTree, styleValues);
                offset = RenderFooter(graph, Groups, 1, textColumnWidth, rowHeight, offset, styleTree, styleValues);

                graph.Flush();
            }

            return image;
        }

        /// <summary>
        /// A null style draws nothing. The text bounds stop one pixel short of the right and bottom
        /// borders, which are drawn on x + width and y + height.
        /// </summary>
        protected void RenderCell(Graphics graphics, StyleCollection cellStyle, int width, int height, Point offset, string content = null)
        {
            if (cellStyle == null)
                return;

            DrawRectangle(graphics, cellStyle, width, height, offset);

            if (!string.IsNullOrEmpty(content))
                RenderText(graphics, content, new Rectangle(offset, new Size(width - 1, height - 1)), cellStyle);
        }

        /// <summary>
        /// Lookup order: with alter &gt; 0, the exact prefix; with level &gt; 0, the prefix plus
        /// .LevelN; with level 0, the exact prefix; then the text before the first dot; finally the
        /// tree root. For example, a level 2 grouping header that has no .Level2 node skips the
        /// exact name and lands on the Table node. A null tree gives null.
        /// </summary>
        protected StyleNode GetNode(StyleTree tree, string styleNamePrefix, int level = 0, int alter = 0)
        {
            if (tree == null)
            {
                return null;
            }

            StyleNode node = null;

            // try to find an alternating node first
            if (alter > 0 && tree.TryFindNode(styleNamePrefix, out node))
            {
                return node;
            }

            // and then a node with corresponding level
            if (level > 0 &&
                tree.TryFindNode($"{styleNamePrefix}.Level{level}", out node))
            {
                return node;
            }

            if (node == null)
            {
                // then try to find a default node for cell styles but do not for alternating props
                if ((level == 0 && tree.TryFindNode(styleNamePrefix, out node)) ||
                    // central node for the specified style group
                    tree.TryFindNode(styleNamePrefix.Substring(0, styleNamePrefix.IndexOf(".")), out node))
                {
                    return node;
                }
            }

            return node ?? tree.Root;
        }

        /// <summary>
        /// Uses the passed node, or the header cell node when none is passed. RenderGroupHeaders
        /// reuses it with per-level nodes and "Group i Header" labels.
        /// </summary>
        private Point RenderHeader(Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues, StyleNode node = null, string text = null)
        {
            node ??= GetNode(styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.HeaderCell}");

            return RenderRows(
                graphics,
                columns,
                rows,
                columnWidth,
                rowHeight,
                offset,
                node,
                styleValues,
                text ?? "Header");
        }

        private Point RenderFooter(Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues, StyleNode node = null, string text = null)
        {
            node ??= GetNode(styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.FooterCell}");

            return RenderRows(
                graphics,
                columns,
                rows,
                columnWidth,
                rowHeight,
                offset,
                node,
                styleValues,
                text ?? "Footer");
        }

        private Point RenderDetails(Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues)
        {
            var detailsNode = GetNode(styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.DetailsCell}");
            return RenderRows(
                graphics,
                columns,
                rows,
                columnWidth,
                rowHeight,
                offset,
                detailsNode,
                styleValues,
                "Details");
        }

        private Point RenderGroupHeaders(Graphics graphics, int columns, int groups, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues)
        {
            // Groups are rendered from the root to the most nested group while offsetting the next group
            for (int i = 1; i <= groups; i++)
            {
                // Level i uses the .Level{i} grouping header node if it exists, otherwise the
                // central Table node.
                var groupingHeaderNode = GetNode(styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.GroupingHeaderCell}", i);
                offset = RenderHeader(graphics, columns, rows, columnWidth, rowHeight, offset, styleTree, styleValues, groupingHeaderNode, $"Group {i} Header");
            }

            return offset;
        }

        private Point RenderGroupFooters(Graphics graphics, int columns, int groups, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues)
        {
            // Groups are rendered in the opposite direction while offsetting the next group
            for (int i = groups; i > 0; i--)
            {
                var groupingFooterNode = GetNode(styleTree, $"{BaseType}.{StyleTree.TableStyleGroup.GroupingFooterCell}", i);
                offset = RenderFooter(graphics, columns, rows, columnWidth, rowHeight, offset, styleTree, styleValues, groupingFooterNode, $"Group {i} Footer");
            }

            return offset;
        }

        /// <summary>
        /// A null node keeps the fallback styleValues for every row. Otherwise each row is restyled
        /// from the node, by row position for alternating nodes. A null evaluation makes RenderRow
        /// skip that row, but the offset still advances. The offset is a copy, so the caller only
        /// sees the returned value.
        /// </summary>
        private Point RenderRows(Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleNode node, StyleCollection styleValues, string text = null)
        {
            for (int i = 1; i <= rows; i++)
            {
                if (node != null)
                    styleValues = node is AlternatingStyleNode alternatingNode ? GetAlternatingStyleValues(alternatingNode, i) : node.GetEvaluatedValue();
                RenderRow(graphics, columns, columnWidth, rowHeight, offset, styleValues, text);
                offset.Offset(0, rowHeight);
            }

            return offset;
        }

        /// <summary>
        /// Returns the smallest divisor of rowIndex between 2 and MaxIndex, or 1 when none divides
        /// it; the downward loop leaves the smallest match last. With MaxIndex 3, rows 1, 2, 3, 4
        /// and 6 map to 1, 2, 3, 2 and 2.
        /// </summary>
        private StyleCollection GetAlternatingStyleValues(AlternatingStyleNode alternatingNode, int rowIndex)
        {
            var alternateIndex = 1;
            for (int i = alternatingNode.MaxIndex; i >= 2; i--)
            {
                if (rowIndex % i == 0)
                    alternateIndex = i;
            }

            return alternatingNode.GetAlternatingValues(alternateIndex);
        }

        private void RenderRow(Graphics graphics, int columns, int columnWidth, int rowHeight, Point offset, StyleCollection styleValues, string text = null)
        {
            if (styleValues == null)
                return;

            // Only the text column gets the label. The offset moves right by each cell's width on
            // a local copy.
            for (int j = 0; j < columns; j++)
            {
                var width = j == TextColumnIndex ? columnWidth : rowHeight;
                RenderCell(graphics, styleValues, width, rowHeight, offset, j == TextColumnIndex ? text : null);
                offset.Offset(width, 0);
            }
        }

        /// <summary>
        /// Builds the font, text brush, alignment and padding from the cell's style and passes them
        /// to the base RenderText. Alignment names are parsed case-insensitively.
        /// </summary>
        private void RenderText(Graphics graphics, string text, Rectangle bounds, StyleCollection style)
        {
            var font = FontFromStyle(style);
            var brush = GetBrush(style.Color);
            Enum.TryParse<TextAlign>(style.TextAlign, true, out var hAlign);
            Enum.TryParse<VerticalAlign>(style.VerticalAlign, true, out var vAlign);

            RenderText(graphics, text, bounds, font, brush, GetPadding(style), hAlign, vAlign);
        }

        /// <summary>
        /// Each side goes through LengthToPixels, so each is at least one pixel.
        /// </summary>
        private Padding GetPadding(StyleCollection style) =>
            new(
                LengthToPixels(style.PaddingLeft),
                LengthToPixels(style.PaddingTop),
                LengthToPixels(style.PaddingRight),
                LengthToPixels(style.PaddingBottom)
            );
    }
}
