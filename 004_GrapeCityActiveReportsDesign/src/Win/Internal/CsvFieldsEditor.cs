/*
 * Sets up a designer panel for the fields of a CSV data set: an editable grid of field definitions
 * above a read-only preview grid, both sized for the current DPI. The fields grid is bound through
 * a BindingSource to the view model's column list, and the preview grid is two-way bound to the
 * view model's preview table. Columns and rules depend on the data type: fixed-width data gets an
 * extra Width column that accepts only digits, rows can be added or deleted for every type except
 * Delimited, and empty names and non-positive widths are replaced during parsing. Cell-enter,
 * end-edit and selection handlers share _currentCell and _resetCell so that a Type combo box
 * commits at once and reopens its list.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class CsvFieldsEditor : BindingPanel
    {
        /// <summary>
        /// InitializeComponent must run first, because BindData and SubscribeToModelChanges use the
        /// grids it creates.
        /// </summary>
        public CsvFieldsEditor(ControlFactory create, CsvDataViewModel viewModel)
            : base(create)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponent();
            BindData();
            SubscribeToModelChanges();
        }

        /// <summary>
        /// Columns are matched to view-model properties by DataPropertyName; the grid does not
        /// generate its own columns. With fixed-width data the order is Name, Width, Type, so index
        /// 0 is Name and index 1 is Width, which the parsing and key handlers rely on.
        /// </summary>
        private DataGridViewColumn[] GetFieldsDataGridViewColumn()
        {
            var nameColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = DataBindingWizardResources.CSVFieldNameCaption,
                DataPropertyName = "Name"
            };

            var typeColumn = new DataGridViewComboBoxColumn
            {
                HeaderText = DataBindingWizardResources.CSVFieldTypeCaption,
                DataPropertyName = "Type",
                DataSource = _viewModel.GetAllowedTypes()
            };

            if (_viewModel.DataType == CsvDataType.FixedWidth)
            {
                DataGridViewColumn widthColumn = new DataGridViewTextBoxColumn()
                {
                    HeaderText = DataBindingWizardResources.CSVFieldWidthCaption,
                    DataPropertyName = "Width"
                };

                return new DataGridViewColumn[]
                {
                    nameColumn,
                    widthColumn,
                    typeColumn
                };
            }

            return new DataGridViewColumn[] {
                nameColumn,
                typeColumn
            };
        }

        /// <summary>
        /// True for every data type other than Delimited; BindData uses it to allow adding and
        /// deleting field rows.
        /// </summary>
        private bool GetColumnModificationMode()
        {
            return _viewModel.DataType != CsvDataType.Delimited;
        }

        private GroupBox CreateFieldsGroupBox()
        {
            // Column auto-generation is off, so the fields grid shows only the columns from
            // GetFieldsDataGridViewColumn.
            _fieldsDataGridView = ControlFactory.DataGridView(null, a =>
            {
                a.AutoGenerateColumns = false;
                a.MultiSelect = false;
                a.AllowUserToResizeColumns = false;
                a.AllowUserToResizeRows = false;
                a.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                a.Name = "dataGridViewFields";
                a.TabIndex = 0;
            });

            var _tableLayoutPanel = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.ColumnPercent(100) },
                new Control[] { _fieldsDataGridView });

            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100);
            return ControlFactory.Group(DataBindingWizardResources.CsvDataSetFieldsGroupCaption, _tableLayoutPanel);
        }

        private GroupBox CreatePreviewGroupBox()
        {
            _previewDataGridView = ControlFactory.DataGridView(null, a =>
            {
                a.AllowUserToAddRows = false;
                a.AllowUserToResizeRows = false;
                a.AllowUserToResizeColumns = false;
                a.MultiSelect = false;
                a.ReadOnly = true;
                a.Name = "dataGridViewPreview";
                a.TabIndex = 1;
            });

            var _tableLayoutPanel = ControlFactory.TableLayoutEditors(
               new[] { ControlFactory.ColumnPercent(100) },
               new Control[] { _previewDataGridView });

            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100);
            return ControlFactory.Group(DataBindingWizardResources.CsvDataSetPreviewGroupCaption, _tableLayoutPanel);
        }

        /// <summary>
        /// The grid reuses its editing control from cell to cell, so the digit filter is removed
        /// first to keep it off other columns and to avoid attaching it twice; it is then added
        /// back only for the Width column (index 1) of fixed-width data.
        /// </summary>
        private void FieldsDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.KeyPress -= WidthColumn_KeyPress;
            if (sender is DataGridView dgv
                && _viewModel.DataType == CsvDataType.FixedWidth
                && dgv.CurrentCell.ColumnIndex == 1
                && e.Control is TextBox textBox)
            {
                textBox.KeyPress += WidthColumn_KeyPress;
            }
        }

        /// <summary>
        /// Control keys such as Backspace pass through; any other non-digit is swallowed, so typing
        /// "12a" leaves "12".
        /// </summary>
        private void WidthColumn_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar))
                return;

            if (!char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// Each header takes its caption from the DataTable column of the same name. The i-th grid
        /// column is paired with the i-th view-model column to choose its alignment.
        /// </summary>
        private void OnDataBindingComplete_DataGridView(object sender, EventArgs e)
        {
            if (!(sender is DataGridView dataGridView))
                return;

            var dataTable = dataGridView.DataSource as DataTable;

            for (int i = 0; i < dataGridView.Columns.Count; i++)
            {
                DataGridViewColumn dgvColumn = dataGridView.Columns[i];
                dgvColumn.HeaderText = dataTable.Columns[dgvColumn.Name].Caption;
                dgvColumn.Resizable = DataGridViewTriState.True;
                dgvColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

                var column = _viewModel.Columns[i];
                if (!IsRightAlign(column))
                    dgvColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                else
                    dgvColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
        }

        /// <summary>
        /// Byte, SByte, Int16, Int32, Int64 and Decimal columns align right; null and every other
        /// type align left.
        /// </summary>
        private bool IsRightAlign(CsvColumnViewModel column)
        {
            if (column == null)
                return false;

            switch (column.Type)
            {
                case CsvConnectionString.ColumnType.Byte:
                case CsvConnectionString.ColumnType.SByte:
                case CsvConnectionString.ColumnType.Int16:
                case CsvConnectionString.ColumnType.Decimal:
                case CsvConnectionString.ColumnType.Int32:
                case CsvConnectionString.ColumnType.Int64:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stacks the header, the fields group and the preview group; the header row sizes to its
        /// content and the two groups split the remaining height equally.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            var _header = ControlFactory.Header(DataBindingWizardResources.CsvDatasetHeader);

            var _fieldsGroupBox = CreateFieldsGroupBox();
            _fieldsGroupBox.Dock = DockStyle.Fill;

            var _previewGroupBox = CreatePreviewGroupBox();
            _previewGroupBox.Dock = DockStyle.Fill;

            var _tableLayoutPanel = ControlFactory.VStack(
                _header,
                _fieldsGroupBox,
                _previewGroupBox
            );

            _tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            _tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));

            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }

        private void SubscribeToModelChanges()
        {
            // Preview changes in the view model go to the grid's data source through the adapter,
            // and grid changes go back as a DataTable.
            _viewModel.TwoWayBind(_previewDataGridView, m => m.PreviewTable, (a, b) => a.PreviewTable = b as DataTable, new DataGridDataSourceAdapter(_previewDataGridView));
        }

        /// <summary>
        /// Runs only when CellEnter or CellEndEdit has set _resetCell and a valid cell was
        /// recorded. It clears the flag so it fires once, commits a pending combo edit, puts the
        /// current cell back on the recorded one, and for a Type cell starts editing with the list
        /// dropped down, so one click opens the choices.
        /// </summary>
        private void FieldsDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (!_resetCell || !(sender is DataGridView dataGridView) ||
                _currentCell == null || _currentCell.RowIndex == -1 || _currentCell.ColumnIndex == -1)
            {
                return;
            }

            _resetCell = false;
            CommitChanges(dataGridView);
            dataGridView.CurrentCell = _currentCell;

            if (dataGridView.Columns[_fieldsDataGridView.CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn)
            {
                dataGridView.BeginEdit(true);
                if (dataGridView.EditingControl is ComboBox comboBox)
                {
                    comboBox.DroppedDown = true;
                }
            }
        }

        private void FieldsDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // After any edit, the next selection change restores the recorded cell.
            _resetCell = true;
        }

        private void BindData()
        {
            _previewDataGridView.DataBindingComplete += OnDataBindingComplete_DataGridView;
            // Row heights are scaled for DPI; for example 22 at 144 DPI becomes 33.
            _previewDataGridView.RowTemplate.Height = CalculateHeightDpi(_previewDataGridView.RowTemplate.Height);

            var allowColumnModification = GetColumnModificationMode();
            var columns = GetFieldsDataGridViewColumn();
            _fieldsDataGridView.Columns.AddRange(columns);
            // Adding and deleting rows, and AllowNew on the binding source, all follow
            // GetColumnModificationMode.
            _fieldsDataGridView.AllowUserToAddRows = allowColumnModification;
            _fieldsDataGridView.AllowUserToDeleteRows = allowColumnModification;
            _fieldsDataGridView.CellEnter += FieldsDataGridView_CellEnter;
            _fieldsDataGridView.CurrentCellDirtyStateChanged += FieldsDataGridView_CurrentCellDirtyStateChanged;
            _fieldsDataGridView.EditingControlShowing += FieldsDataGridView_EditingControlShowing;
            _fieldsDataGridView.CellParsing += FieldsDataGridView_CellParsing;
            _fieldsDataGridView.SelectionChanged += FieldsDataGridView_SelectionChanged;
            _fieldsDataGridView.CellEndEdit += FieldsDataGridView_CellEndEdit;
            _fieldsDataGridView.RowTemplate.Height = CalculateHeightDpi(_fieldsDataGridView.RowTemplate.Height);

            var bindingSource = new BindingSource(_viewModel.Columns, null)
            {
                AllowNew = allowColumnModification
            };
            _fieldsDataGridView.DataSource = bindingSource;
        }

        /// <summary>
        /// Validation applies to fixed-width data only: column 0 is Name and column 1 is Width;
        /// Type needs none.
        /// </summary>
        private void FieldsDataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            if (!(sender is DataGridView dataGridView) || _viewModel.DataType != CsvDataType.FixedWidth ||
                dataGridView.CurrentCell.ColumnIndex == -1)
            {
                return;
            }
            switch (dataGridView.CurrentCell.ColumnIndex)
            {
                case 0:
                    ValidateNameColumn(sender, e);
                    break;
                case 1:
                    ValidateWidthColumn(sender, e);
                    break;
            }
        }

        /// <summary>
        /// An empty or whitespace name jumps to the error path. After the error is shown, the
        /// current cell's formatted value is kept if there is one; otherwise the view model
        /// generates a name from the existing column names. Setting ParsingApplied makes the grid
        /// use this value.
        /// </summary>
        private void ValidateNameColumn(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {

                if (e.Value == null || string.IsNullOrWhiteSpace(e.Value.ToString()))
                {
                    throw new Exception();
                }
            }
            catch
            {
                _viewModel.ShowError(
                DataBindingWizardResources.CSVColumnNamingError,
                DataBindingWizardResources.CSVColumnDoNotMustEmpty);

                if (sender is DataGridView dataGridView
                 && dataGridView.CurrentCell?.RowIndex != -1
                 && dataGridView.CurrentCell?.ColumnIndex != -1
                 && dataGridView.CurrentCell?.FormattedValue != null)
                {
                    e.Value = dataGridView.CurrentCell.FormattedValue.ToString();
                }
                else
                {
                    e.Value = _viewModel.GenerateColumnName(_viewModel.Columns.Select(column => column?.Name));
                }

                e.ParsingApplied = true;
            }
        }

        private void ValidateWidthColumn(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {
                // Non-numeric text and values beyond Int32 make Convert throw, and a null value
                // converts to 0; each of these, and any value of 0 or less, reaches the catch.
                if (Convert.ToInt32(e.Value) <= 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                // The message fills its placeholders with the range 1 to int.MaxValue, and the
                // width becomes 1; for example "0" or "99999999999" both end up as 1.
                var message = DataBindingWizardResources.CSVFixedColumnWidthOverflowError.Replace("%MIN_VALUE", 1.ToString()).Replace("%MAX_VALUE", int.MaxValue.ToString());
                _viewModel.ShowError(DataBindingWizardResources.CSVRangeError, message);
                e.Value = 1;
                e.ParsingApplied = true;
            }
        }

        /// <summary>
        /// Any dirty combo cell is committed at once, so a Type choice reaches the view model
        /// before the user leaves the cell.
        /// </summary>
        private void FieldsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (!(sender is DataGridView dataGridView))
            {
                return;
            }

            CommitChanges(dataGridView);
        }

        private void CommitChanges(DataGridView dataGridView)
        {
            // Only combo-box edits with pending changes are ended; text edits still commit through
            // normal cell parsing.
            if (dataGridView == null || !(dataGridView.EditingControl is ComboBox) || !dataGridView.IsCurrentCellDirty)
            {
                return;
            }

            dataGridView.EndEdit(DataGridViewDataErrorContexts.LeaveControl);
        }

        private void FieldsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            bool isValidCell = e.RowIndex != -1 && e.ColumnIndex != -1;
            if (!(sender is DataGridView dataGridView))
                return;

            // The entered cell is recorded for SelectionChanged to restore; entering a valid Type
            // cell sets the flag that makes its list open.
            _currentCell = dataGridView[e.ColumnIndex, e.RowIndex];

            if (dataGridView.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn && isValidCell)
            {
                _resetCell = true;
            }
        }

        /// <summary>
        /// Scales a pixel size from the 96 DPI baseline to the control's DeviceDpi, truncating
        /// toward zero.
        /// </summary>
        private int CalculateHeightDpi(int value) => (int)(value * DeviceDpi / 96.0);
    }
}
