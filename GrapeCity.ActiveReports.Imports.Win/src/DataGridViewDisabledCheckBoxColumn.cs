using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace GrapeCity.ActiveReports.Imports.Win
{
    /// <summary>
    /// A check box column whose cells can be disabled (declared nowhere in the tree; written from the option pages'
    /// calls): a disabled cell draws its check box greyed, and the page makes it read-only.
    /// </summary>
    internal class DataGridViewDisabledCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewDisabledCheckBoxColumn()
        {
            CellTemplate = new DataGridViewDisabledCheckBoxCell();
        }
    }

    internal class DataGridViewDisabledCheckBoxCell : DataGridViewCheckBoxCell
    {
        public bool Enabled { get; set; } = true;

        public override object Clone()
        {
            var cell = (DataGridViewDisabledCheckBoxCell)base.Clone();
            cell.Enabled = Enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            if ((paintParts & DataGridViewPaintParts.Background) != 0)
            {
                using (var back = new SolidBrush(cellStyle.BackColor))
                    graphics.FillRectangle(back, cellBounds);
            }
            if ((paintParts & DataGridViewPaintParts.Border) != 0)
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            var checkedState = formattedValue is CheckState state ? state == CheckState.Checked : formattedValue is bool b && b;
            var glyph = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedDisabled);
            var place = new Point(cellBounds.X + (cellBounds.Width - glyph.Width) / 2, cellBounds.Y + (cellBounds.Height - glyph.Height) / 2);
            CheckBoxRenderer.DrawCheckBox(graphics, place, checkedState ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
        }
    }
}
