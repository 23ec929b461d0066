/*
 * Holds one table row for rendering. The row either hands rendering to the table's row renderer or
 * draws its own visible cells, and it carries per-row cell padding, spacing, border width and row
 * info. Clone builds a row that shares the table and copies the cells, padding, spacing and
 * attributes.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Core;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Win.DDWord
{
    internal class WPTableRow : Row
    {
        private TableRowInfo m_tableRowInfo;
        private WPBorderWidth m_borderWidth;
        private Padding padding = new Padding();
        private Spacing spacing = new Spacing();

        /// <summary>
        /// A new row starts visible, with an empty border and zero padding and spacing, so a row
        /// with no settings adds no cell insets.
        /// </summary>
        internal WPTableRow()
        {
            m_tableRowInfo = new TableRowInfo();
            m_borderWidth = new WPBorderWidth();
            Visible = true;
            Attributes.Border = new Border();
            padding.Value = 0;
            spacing.Value = 0;
        }

        internal void Render(IRenderContext context)
        {
            // When the table has a row renderer that returns true, that renderer has handled the
            // row and the per-cell loop is skipped.
            if (Table != null && Table.TableRender != null && Table.TableRender.RowRender(this, context))
            {
                return;
            }

            CellCollection cellCollec = Cells;

            int count = cellCollec.Count;
            // Hidden cells are skipped, and visible ones render in collection order, each treated
            // as a WPTableCell.
            for (int i = 0; i < count; i++)
            {
                ITableCell cell = cellCollec[i];
                var tableCell = cell as WPTableCell;
                if (cell.Visible)
                {
                    tableCell.Render(context);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal Padding CellPadding
        {
            set { padding = value; }
            get { return padding; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal Spacing CellSpacing
        {
            set { spacing = value; }
            get { return spacing; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal WPBorderWidth BorderWidth
        {
            set { m_borderWidth = value; }
            get { return m_borderWidth; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal TableRowInfo TableRowInfo
        {
            set
            {
                m_tableRowInfo = value;
            }
            get
            {
                return m_tableRowInfo;
            }
        }

        /// <summary>
        /// Counts only visible cells, so three cells with one hidden gives 2.
        /// </summary>
        internal int GetCellCount()
        {
            int cellCount = 0;
            foreach (WPTableCell tableCell in Cells)
            {
                if (tableCell.Visible)
                {
                    cellCount++;
                }
            }
            return cellCount;
        }

        /// <summary>
        /// These split fields are not set in this class, and a clone starts with false, false and
        /// 0.
        /// </summary>
        internal bool hasSplit;
        internal bool isFirstSplitDone;
        internal int splitCounter;

        /// <inheritdoc/>
        public override Row Clone()
        {
            // The clone gets its row info and border width from the constructor, not from this
            // row.
            WPTableRow newRow = new WPTableRow();
            newRow.Cloned = true;
            newRow.Table = this.Table;
            newRow.Cells = Cells.Clone();

            newRow.padding = this.padding;
            newRow.spacing = this.spacing;
            // Attributes are cloned only when present; otherwise the clone keeps the attributes
            // and new Border set by its constructor.
            if (null != Attributes)
            {
                newRow.Attributes = Attributes.Clone();
            }

            return newRow;
        }
    }
}
