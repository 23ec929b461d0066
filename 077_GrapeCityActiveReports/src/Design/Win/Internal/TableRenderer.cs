/*
 * Draws a fixed sample table as the preview for a Table style: eleven rows of three columns, made
 * of a header, three group headers, three detail rows, three group footers and a footer, each row
 * styled from the matching node of the style tree. Each section helper draws its rows at a
 * position and returns the position below them, which Render threads from one section to the next.
 * GetNode picks a section's style node with level and table-level fallbacks, and alternating
 * styles vary by row number.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TableRenderer : RendererBase
    {
        private const string BaseType = "Table";
        /// <summary>
        /// Must equal the rows the sections draw, 1 + 3 + 3 + 3 + 1 = 11, for the rows to fill the
        /// table outline.
        /// </summary>
        private const int Rows = 11;
        private const int Groups = 3;
        private const int Columns = 3;

        private const int DetailsRows = 3;

        /// <summary>
        /// Taller than the base default to fit eleven rows.
        /// </summary>
        protected override System.Drawing.Size InitialSize { get; } = new System.Drawing.Size(290, 380);

        public TableRenderer(StyleValueSet style) : base(style)
        {
        }

        public override System.Drawing.Bitmap Render(StyleTree configuration)
        {
            IStyleNode node;
            if (configuration == null || !configuration.TryFindNode(BaseType, out node))
            {
                return null;
            }

            // One-pixel inset; the variable later becomes the running top-left of the next row.
            var padding = new System.Drawing.Point(1, 1);

            // Example at a DPI scale of 1 with a 290×380 preview: rowHeight = 378 / 11 = 34, width
            // = 288, height = 374, and columnWidth = 288 − 68 = 220, so a row is two 34-pixel
            // squares around a 220-pixel text column.
            int rowHeight = (PreviewSize.Height - padding.Y * 2) / Rows;
            int width = PreviewSize.Width - padding.X * 2;
            int height = rowHeight * Rows;
            int columnWidth = width - rowHeight * 2;

            Bitmap bitmap = new Bitmap(PreviewSize.Width, PreviewSize.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.FillRectangle(Brushes.White, new System.Drawing.Rectangle(padding.X, padding.Y, width, height));

                var tableStyle = node.GetEvaluatedValue();

                // The whole-table style draws the outer fill and border before any cell is drawn
                // on top.
                DrawRectangle(graphics, tableStyle, width, height, padding);

                padding = RenderHeader(graphics, Columns, 1, columnWidth, rowHeight, padding, configuration);

                padding = RenderGroupHeaders(graphics, Columns, Groups, 1, columnWidth, rowHeight, padding, configuration);

                padding = RenderDetails(graphics, Columns, DetailsRows, columnWidth, rowHeight, padding, configuration);

                // Order matters: each call starts where the previous section ended, top to bottom.
                padding = RenderGroupFooters(graphics, Columns, Groups, 1, columnWidth, rowHeight, padding, configuration);

                padding = RenderFooter(graphics, Columns, 1, columnWidth, rowHeight, padding, configuration);

                graphics.Flush();
            }

            return bitmap;
        }

        /// <summary>
        /// A null style draws nothing; text, when given, is laid out in a box one pixel narrower
        /// and shorter than the cell.
        /// </summary>
        protected void RenderCell(Graphics graphics, StyleValueSet style, int width, int height, System.Drawing.Point position, string text = null)
        {
            if (style == null)
            {
                return;
            }

            DrawRectangle(graphics, style, width, height, position);

            if (!string.IsNullOrEmpty(text))
            {
                RenderText(graphics, text, new System.Drawing.Rectangle(position, new System.Drawing.Size(width - 1, height - 1)), style);
            }
        }

        /// <summary>
        /// With no rank, a level above 0 tries the path with .Level{n} appended, and level 0 tries
        /// the exact path. If those miss, the node named by the text before the first dot is used,
        /// then the tree root. Example: group 2's header tries the grouping-header path plus
        /// .Level2, then Table, then the root.
        /// </summary>
        protected IStyleNode GetNode(StyleTree configuration, string exactPath, int fallbackLevel = 0, int rank = 0)
        {
            IStyleNode node = null;

            //Front priority - specified rank for detection, last one is for cases when 0 level is not defined. 
            if (rank > 0 && configuration.TryFindNode(exactPath, out node))
            {
                return node;
            }
            else if (fallbackLevel > 0 && configuration.TryFindNode(exactPath + $".Level{fallbackLevel}", out node))
            {
                return node;
            }

            if (node == null)
            {
                if (fallbackLevel == 0 && configuration.TryFindNode(exactPath, out node) ||
                    configuration.TryFindNode(exactPath.Substring(0, exactPath.IndexOf(".")), out node))
                {
                    return node;
                }
            }

            if (node != null)
            {
                return node;
            }

            return configuration.Root;
        }

        private System.Drawing.Point RenderHeader(
            Graphics graphics,
            int columns, int rows,
            int width, int height,
            System.Drawing.Point position,
            StyleTree configuration,
            IStyleNode headerCellNode = null,
            string headerText = null)
        {
            // Group headers pass their own node and text; the table header resolves its node here.
            if (headerCellNode == null)
            {
                headerCellNode = GetNode(configuration, $"{BaseType}.{StyleTree.TableStyleGroup.HeaderCell}");
            }

            return RenderRows(graphics, columns, rows, width, height, position, headerCellNode, headerText ?? "Header");
        }

        private System.Drawing.Point RenderFooter(
            Graphics graphics,
            int columns, int rows,
            int width, int height,
            System.Drawing.Point position,
            StyleTree configuration,
            IStyleNode footerCellNode = null,
            string footerText = null)
        {
            if (footerCellNode == null)
            {
                footerCellNode = GetNode(configuration, $"{BaseType}.{StyleTree.TableStyleGroup.FooterCell}");
            }

            return RenderRows(graphics, columns, rows, width, height, position, footerCellNode, footerText ?? "Footer");
        }

        private System.Drawing.Point RenderDetails(
            Graphics graphics,
            int columns, int rows,
            int width, int height,
            System.Drawing.Point position,
            StyleTree configuration)
        {
            var node = GetNode(configuration, $"{BaseType}.{StyleTree.TableStyleGroup.DetailsCell}");
            return RenderRows(graphics, columns, rows, width, height, position, node, "Details");
        }

        private System.Drawing.Point RenderGroupHeaders(
            Graphics graphics,
            int columns, int groups, int rows,
            int width, int height,
            System.Drawing.Point position,
            StyleTree configuration)
        {
            // Groups go outermost first, 1 up to groups, each with its own level node and label.
            for (int groupId = 1; groupId <= groups; groupId++)
            {
                var node = GetNode(configuration, $"{BaseType}.{StyleTree.TableStyleGroup.GroupingHeaderCell}", groupId);
                position = RenderHeader(graphics, columns, rows, width, height, position, configuration, node, $"Group {groupId} Header");
            }

            return position;
        }

        private System.Drawing.Point RenderGroupFooters(
            Graphics graphics,
            int columns, int groups, int rows,
            int width, int height,
            System.Drawing.Point position,
            StyleTree configuration)
        {
            // Footers run in reverse, innermost first, so each group's footer mirrors its header
            // and group 1 closes last.
            for (int groupId = groups; groupId > 0; groupId--)
            {
                var node = GetNode(configuration, $"{BaseType}.{StyleTree.TableStyleGroup.GroupingFooterCell}", groupId);
                position = RenderFooter(graphics, columns, rows, width, height, position, configuration, node, $"Group {groupId} Footer");
            }

            return position;
        }

        /// <summary>
        /// Each row moves the position down by height even when its style is null and nothing is
        /// drawn, so later sections keep their place.
        /// </summary>
        System.Drawing.Point RenderRows(Graphics graphics, int columns, int rows, int width, int height, System.Drawing.Point position, IStyleNode cellNode, string text = null)
        {
            for (int id = 1; id <= rows; id++)
            {
                StyleValueSet style;

                // Alternating nodes give a style per row number; other nodes give one style for
                // every row.
                if (cellNode is IAlternationNode alternatingProps)
                {
                    style = GetAlternatingStyleValues(alternatingProps, id);
                }
                else
                {
                    style = cellNode.GetEvaluatedValue();
                }

                RenderRow(graphics, columns, width, height, position, style, text);
                position.Offset(0, height);
            }

            return position;
        }

        /// <summary>
        /// Picks the smallest index from 2 up to MaxIndex that divides the row number, or 1 if none
        /// does. Example with MaxIndex 3: rows 1, 2, 3, 4 and 6 get 1, 2, 3, 2 and 2.
        /// </summary>
        private StyleValueSet GetAlternatingStyleValues(IAlternationNode alternatingProps, int realRecordNumber)
        {
            int num = 1;
            for (int index = alternatingProps.MaxIndex; index >= 2; --index)
            {
                if (realRecordNumber % index == 0)
                {
                    num = index;
                }
            }

           return alternatingProps.GetAlternatingValues(num);
        }

        private void RenderRow(
            Graphics graphics,
            int columns,
            int width, int height,
            System.Drawing.Point position,
            StyleValueSet style,
            string text = null)
        {
            if (style == null)
            {
                return;
            }

            for (int id = 0; id < columns; id++)
            {
                // Column 1 is the wide text column; columns 0 and 2 are squares of the row height.
                int cellWidth = id == 1 ? width : height;

                RenderCell(graphics, style, cellWidth, height, position, id == 1 ? text : null);
                position.Offset(cellWidth, 0);
            }
        }

        /// <summary>
        /// Builds the font, text brush, alignment and padding from the cell style before handing
        /// off to the base RenderText.
        /// </summary>
        private void RenderText(Graphics graphics, string text, System.Drawing.Rectangle rect, StyleValueSet style)
        {
            var font = FontFromStyle(style);
            var brush = GetBrush(style.Color);

            // An unparsable or missing value leaves the enum's default.
            Enum.TryParse(style.TextAlign, true, out TextAlign textAlign);
            Enum.TryParse(style.VerticalAlign, true, out VerticalAlign verticalAlign);

            RenderText(graphics, text, rect, font, brush, GetPadding(style), textAlign, verticalAlign);
        }

        /// <summary>
        /// Padding takes left, top, right and bottom in that order; since LengthToPixels returns at
        /// least 1, each side is padded by at least one pixel.
        /// </summary>
        private System.Windows.Forms.Padding GetPadding(StyleValueSet style)
        {
            return new System.Windows.Forms.Padding(
                LengthToPixels(style.PaddingLeft),
                LengthToPixels(style.PaddingTop),
                LengthToPixels(style.PaddingRight),
                LengthToPixels(style.PaddingBottom));
        }
    }
}
