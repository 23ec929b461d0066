using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// A DataGridView column whose cells are edited in a combo box: the drop-down lists
    /// <see cref="DropDownItems"/>, and <see cref="DropDownStyle"/> says whether other text may be
    /// typed (DropDown) or only a listed item picked (DropDownList). The designer's collection
    /// grids use it for properties with standard values and for expressions. Written from its
    /// callers (declared in no file of the tree).
    /// </summary>
    internal class DataGridViewComboboxColumnEx : DataGridViewColumn
    {
        /// <summary>
        /// Row height that fits the combo box editing control: a combo box's height and 3 pixels.
        /// </summary>
        public static readonly int ComboHeight = GetComboHeight();

        private readonly IServiceProvider _serviceProvider;

        public DataGridViewComboboxColumnEx(IServiceProvider serviceProvider)
            : base(new ComboboxCellEx())
        {
            _serviceProvider = serviceProvider;
            DropDownItems = new object[0];
            DropDownStyle = ComboBoxStyle.DropDown;
        }

        /// <summary>The items listed in the drop-down of each cell's editor.</summary>
        public object[] DropDownItems { get; set; }

        public ComboBoxStyle DropDownStyle { get; set; }

        /// <summary>The provider the column was created with.</summary>
        internal IServiceProvider ServiceProvider => _serviceProvider;

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !(value is ComboboxCellEx))
                    throw new InvalidCastException("Must be a ComboboxCellEx");
                base.CellTemplate = value;
            }
        }

        public override object Clone()
        {
            var column = (DataGridViewComboboxColumnEx)base.Clone();
            column.DropDownItems = DropDownItems;
            column.DropDownStyle = DropDownStyle;
            return column;
        }

        private static int GetComboHeight()
        {
            using (var combo = new ComboBox())
                return combo.Height + 3;
        }

        /// <summary>A text cell edited with a <see cref="ComboboxEditingControlEx"/>.</summary>
        internal sealed class ComboboxCellEx : DataGridViewTextBoxCell
        {
            public override Type EditType => typeof(ComboboxEditingControlEx);

            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                var combo = (ComboboxEditingControlEx)DataGridView.EditingControl;
                var column = OwningColumn as DataGridViewComboboxColumnEx;
                combo.Items.Clear();
                if (column != null)
                {
                    combo.DropDownStyle = column.DropDownStyle;
                    if (column.DropDownItems != null)
                        combo.Items.AddRange(column.DropDownItems);
                }
                var text = initialFormattedValue as string ?? string.Empty;
                if (combo.DropDownStyle == ComboBoxStyle.DropDownList)
                    combo.SelectedIndex = combo.FindStringExact(text);
                else
                    combo.Text = text;
            }
        }

        /// <summary>The combo box that edits a cell of the column.</summary>
        internal sealed class ComboboxEditingControlEx : ComboBox, IDataGridViewEditingControl
        {
            public DataGridView EditingControlDataGridView { get; set; }

            public object EditingControlFormattedValue
            {
                get { return Text; }
                set { Text = value?.ToString(); }
            }

            public int EditingControlRowIndex { get; set; }

            public bool EditingControlValueChanged { get; set; }

            public Cursor EditingPanelCursor => Cursor;

            public bool RepositionEditingControlOnValueChange => false;

            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
            {
                Font = dataGridViewCellStyle.Font;
                ForeColor = dataGridViewCellStyle.ForeColor;
                BackColor = dataGridViewCellStyle.BackColor;
            }

            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
            {
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.F4:
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Home:
                    case Keys.End:
                    case Keys.PageDown:
                    case Keys.PageUp:
                        return true;
                    default:
                        return !dataGridViewWantsInputKey;
                }
            }

            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) => EditingControlFormattedValue;

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll && DropDownStyle != ComboBoxStyle.DropDownList)
                    SelectAll();
            }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                // Tell the grid the cell is dirty, so the typed or picked text is committed.
                EditingControlValueChanged = true;
                EditingControlDataGridView?.NotifyCurrentCellDirty(true);
            }
        }
    }
}
