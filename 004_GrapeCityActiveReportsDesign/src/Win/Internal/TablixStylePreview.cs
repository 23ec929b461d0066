/*
 * Draws a sample tablix as a bitmap on a 7 x 7 grid of equal cells. The grid holds a header block
 * three cells square in the corner, column groups to its right, row groups below it, and one body
 * cell diagonally inside. Nested groups shrink by one cell per level, and each has a strip of
 * Total cells that shortens by two per level. These section methods return nothing, so Render
 * moves its own offset between calls. Their row helpers evaluate the node for each cell and put
 * the label in every cell.
 */
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TablixStylePreview : TableStylePreview
    {
        protected override float ScaleFactor { get; } = 1.5f; // display font smaller than in the Table

        protected override Size InitialSize { get; } = new Size(290, 270);

        private const string BaseType = "Tablix";
        private const int RowGroups = 3;
        private const int ColumnGroups = 3;
        private const int HeaderRows = 1;
        private const int HeaderColumns = 1;
        private const int StaticRows = 1;
        private const int StaticColumns = 1;

        public TablixStylePreview(StyleCollection defultStyle)
            : base(defultStyle)
        { }

        public override Bitmap Render(StyleTree styleTree)
        {
            Point offset = new Point(1, 1);
            // One header column plus two per group gives 7, and likewise for rows. For 290x270:
            // row height (270 - 2) / 7 = 38, width 288, column width 288 / 7 = 41.
            const int columns = HeaderColumns + RowGroups * 2;
            const int rows = HeaderRows + ColumnGroups * 2;
            var rowHeight = (PreviewSize.Height - offset.Y * 2) / rows;
            var width = PreviewSize.Width - offset.X * 2;
            var height = rowHeight * rows;
            var columnWidth = width / columns;
            Bitmap image = new Bitmap(width, height);
            StyleNode tablixNode = null;
            styleTree?.TryFindNode(BaseType, out tablixNode);
            var styleValues = tablixNode?.GetEvaluatedValue();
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

                // The header spans RowGroups columns and rows. The offset then moves right past it
                // for the column groups, down three rows for the body, and back left for the row
                // groups.
                RenderHeader(graph, RowGroups, RowGroups, columnWidth, rowHeight, offset, styleTree, styleValues);
                var rShift = columnWidth * RowGroups;
                offset.Offset(rShift, 0);
                RenderColumnGroups(graph, ColumnGroups, rows, columnWidth, rowHeight, offset, styleTree, styleValues);
                offset.Offset(0, RowGroups * rowHeight);
                RenderBody(graph, HeaderColumns, StaticRows, columnWidth, rowHeight, offset, styleTree, styleValues);
                offset.Offset(-rShift, 0);
                RenderRowGroups(graph, ColumnGroups, columns, columnWidth, rowHeight, offset, styleTree, styleValues);

                graph.Flush();
            }

            return image;
        }

        /// <summary>
        /// Draws one row of cells, each rows times rowHeight tall. The node is looked up only when
        /// a tree exists.
        /// </summary>
        private void RenderHeader(Graphics graphics, int rows, int columns, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues, string text = null)
        {
            StyleNode headerNode = styleTree != null ? GetNode(styleTree, $"{BaseType}.{StyleTree.TablixStyleGroup.HeaderCell}") : null;
            RenderRow(graphics, columns, columnWidth, rowHeight * rows, offset, headerNode, styleValues, text ?? "Header");
        }

        /// <summary>
        /// Group i is one column wide and groups - i + 1 rows tall, with a horizontal strip of
        /// columns - 2(i - 1) static cells directly below it; the first strip cell is labelled
        /// Total i. With 3 groups and 7 columns this gives 3 rows and 7 totals, then 2 and 5, then
        /// 1 and 3. Without a tree, every cell uses styleValues.
        /// </summary>
        private void RenderRowGroups(Graphics graphics, int groups, int columns, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues)
        {
            var groupsStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingCell}";
            var staticStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingStaticCell}";
            for (int i = 1; i <= groups; i++)
            {
                StyleCollection groupStyles;
                StyleCollection staticStyles;
                if (styleTree != null)
                {
                    groupStyles = GetNode(styleTree, groupsStyle, i).GetEvaluatedValue();
                    staticStyles = GetNode(styleTree, staticStyle, i).GetEvaluatedValue();
                }
                else
                {
                    groupStyles = styleValues;
                    staticStyles = styleValues;
                }

                var rHeight = rowHeight * (groups - i + 1);
                var initRight = offset.Y;
                RenderCell(graphics, groupStyles, columnWidth, rHeight, offset, $"Group {i}");
                offset.Offset(0, rHeight);
                var initLeft = offset.X;
                for (int j = 0; j < columns - (i - 1) * 2; j++)
                {
                    for (int k = 0; k < StaticRows; k++)
                    {
                        RenderCell(graphics, staticStyles, columnWidth, rowHeight, offset, j == 0 ? $"Total {i}" : null);
                        offset.Offset(0, rowHeight);
                    }
                    // Steps one column right and back up to the strip row, undoing the inner
                    // loop's step down.
                    offset.Offset(columnWidth, -rowHeight);
                }

                // Returns to the saved starting Y and the saved starting X plus one column, so the
                // next group starts to the right at the same top.
                offset.Offset(initLeft - offset.X + columnWidth, initRight - offset.Y);
            }
        }

        /// <summary>
        /// Mirrors RenderRowGroups. Group i is one row tall and groups - i + 1 columns wide, with a
        /// vertical strip of rows - 2(i - 1) static cells to its right. Each following group starts
        /// one row lower at the same left edge.
        /// </summary>
        private void RenderColumnGroups(Graphics graphics, int groups, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues)
        {
            var groupsStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingCell}";
            var staticStyle = $"{BaseType}.{StyleTree.TablixStyleGroup.RowGroupingStaticCell}";
            for (int i = 1; i <= groups; i++)
            {
                StyleCollection groupStyles;
                StyleCollection staticStyles;
                if (styleTree != null)
                {
                    groupStyles = GetNode(styleTree, groupsStyle, i).GetEvaluatedValue();
                    staticStyles = GetNode(styleTree, staticStyle, i).GetEvaluatedValue();
                }
                else
                {
                    groupStyles = styleValues;
                    staticStyles = styleValues;
                }

                var cWidth = columnWidth * (groups - i + 1);
                var initBottom = offset.X;
                RenderCell(graphics, groupStyles, cWidth, rowHeight, offset, $"Group {i}");
                offset.Offset(cWidth, 0);
                var initLeft = offset.Y;
                for (int j = 0; j < rows - (i - 1) * 2; j++)
                {
                    for (int k = 0; k < StaticRows; k++)
                    {
                        RenderCell(graphics, staticStyles, columnWidth, rowHeight, offset, j == 0 ? $"Total {i}" : null);
                        offset.Offset(columnWidth, 0);
                    }
                    // Steps back one column and down one row, undoing the inner loop's step right.
                    offset.Offset(-columnWidth, rowHeight);
                }

                offset.Offset(initBottom - offset.X, initLeft - offset.Y + rowHeight);
            }
        }

        /// <summary>
        /// Draws a single Body row from the body node, or from styleValues when there is no tree.
        /// </summary>
        private void RenderBody(Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleTree styleTree, StyleCollection styleValues)
        {
            StyleNode bodyNode = styleTree != null ? GetNode(styleTree, $"{BaseType}.{StyleTree.TablixStyleGroup.BodyCell}") : null;
            RenderRows(graphics, columns, rows, columnWidth, rowHeight, offset, bodyNode, styleValues, "Body");
        }

        private Point RenderRows(Graphics graphics, int columns, int rows, int columnWidth, int rowHeight, Point offset, StyleNode node, StyleCollection styleValues, string text = null)
        {
            for (int i = 1; i <= rows; i++)
            {
                RenderRow(graphics, columns, columnWidth, rowHeight, offset, node, styleValues, text);
                offset.Offset(0, rowHeight);
            }

            return offset;
        }

        private void RenderRow(Graphics graphics, int columns, int columnWidth, int rowHeight, Point offset, StyleNode node, StyleCollection styleValues, string text = null)
        {
            for (int j = 0; j < columns; j++)
            {
                // The node is evaluated again for each cell. A null node or a null evaluation
                // falls back to styleValues.
                var style = node?.GetEvaluatedValue() ?? styleValues;
                RenderCell(graphics, style, columnWidth, rowHeight, offset, text);
                offset.Offset(columnWidth, 0);
            }
        }
    }
}
