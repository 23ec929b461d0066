/*
 * Builds the data set page of a CSV source editor. An upper grid holds the column definitions and
 * is bound to the view model's Columns, and a lower read-only grid shows its PreviewTable. For
 * fixed-length data, the column grid gains a Width column and checks names and widths as cells are
 * parsed. For any type but delimited, rows can be added and deleted. A combo-box type cell commits
 * as soon as a value is picked, and the grid returns to that cell with its list dropped down,
 * using the last entered cell and a reset flag that the grid's event handlers share.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class CsvDataSetEditor : PanelBase
    {
        private DataGridView _previewDataGridView;
        private CsvDataSourceViewModel _viewModel;
        private DataGridView _fieldsDataGridView;
        /// <summary>
        /// _currentCell is the cell last entered in the fields grid. _resetCell asks the next
        /// selection change to commit and go back to that cell.
        /// </summary>
        private DataGridViewCell _currentCell;
        private bool _resetCell;
        /// <summary>
        /// Order matters here: both grids must exist before BindData wires them, and BindData
        /// attaches the preview handler before SubscribeToModelChanges binds the preview grid to
        /// the model.
        /// </summary>
        public CsvDataSetEditor(ControlFactory control, CsvDataSourceViewModel viewModel) : base(control)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponent();
            BindData();
            SubscribeToModelChanges();
        }

        /// <summary>
        /// Columns map to CsvColumnViewModel properties by DataPropertyName, since auto-generation
        /// is off in the fields grid. For fixed-length data the order is Name, Width, Type, which
        /// puts Width at index 1, the index that the edit and parse handlers test. Otherwise the
        /// order is Name, Type.
        /// </summary>
        private DataGridViewColumn[] GetFieldsDataGridViewColumn()
        {
            var dataGridViewColumn0 = new DataGridViewTextBoxColumn
            {
                HeaderText = DataBindingWizardResources.CSVFieldNameCaption,
                DataPropertyName = nameof(CsvColumnViewModel.Name),
            };

            var dataGridViewColumn1 = new DataGridViewComboBoxColumn
            {
                HeaderText = DataBindingWizardResources.CSVFieldTypeCaption,
                DataPropertyName = nameof(CsvColumnViewModel.Type),
                DataSource = _viewModel.GetAllowedTypes(),
            };

            if (_viewModel.DataType == CsvDataType.FixedLength)
            {
                var dataGridViewColumn2 = new DataGridViewTextBoxColumn
                {
                    HeaderText = DataBindingWizardResources.CSVFieldWidthCaption,
                    DataPropertyName = "Width"
                };

                return new DataGridViewColumn[] { dataGridViewColumn0, dataGridViewColumn2, dataGridViewColumn1 };
            }

            return new DataGridViewColumn[] { dataGridViewColumn0, dataGridViewColumn1 };
        }

        /// <summary>
        /// True for every data type except delimited. It decides whether the user can add or delete
        /// column rows.
        /// </summary>
        private bool GetColumnModificationMode() => _viewModel.DataType != CsvDataType.Delimited;

        private GroupBox CreateFieldsGroupBox()
        {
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

            var tableLayoutPanel = ControlFactory.TableLayoutEditors(
                new ColumnStyle[] { ControlFactory.ColumnPercent(100) },
                new Control[][]
                {
                    new Control[]
                    {
                        _fieldsDataGridView
                    }
                });

            tableLayoutPanel.Dock = DockStyle.Fill;
            // The single row takes all the height, so the grid fills its group box.
            tableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100f);

            return ControlFactory.Group(DataBindingWizardResources.CsvDataSetFieldsGroupCaption, tableLayoutPanel);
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

            var tableLayoutPanel = ControlFactory.TableLayoutEditors(
                new ColumnStyle[] { ControlFactory.ColumnPercent(100) },
                new Control[][]
                {
                    new Control[]
                    {
                        _previewDataGridView
                    }
                });

            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100f);
            return ControlFactory.Group(DataBindingWizardResources.CsvDataSetPreviewGroupCaption, tableLayoutPanel);
        }

        private void FieldsDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses its editing controls, so the digit filter is removed each time and
            // added back only for a fixed-length Width cell. This keeps it from stacking up or
            // carrying over into the Name text box.
            e.Control.KeyPress -= new KeyPressEventHandler(WidthColumn_KeyPress);
            if (sender is DataGridView dataGridView
                && dataGridView.CurrentCell.ColumnIndex == 1
                && _viewModel.DataType == CsvDataType.FixedLength
                && e.Control is TextBox textBox)
            {
                textBox.KeyPress += new KeyPressEventHandler(WidthColumn_KeyPress);
            }
        }

        private void WidthColumn_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control keys such as Backspace pass through, and any other non-digit is dropped, so
            // Width can be typed only as digits. Any text that gets past this filter is still
            // checked when the cell is parsed.
            if (!char.IsControl(e.KeyChar))
            {
                if (!char.IsDigit(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs each time the preview grid's data is bound. Headers take the DataTable column
        /// captions, looked up by grid column name. Columns become resizable and sized to their
        /// header, and numeric columns are right-aligned.
        /// </summary>
        private void OnDataBindingComplete_DataGridView(object sender, EventArgs e)
        {
            if (sender is DataGridView dataGridView)
            {
                var datatable = dataGridView.DataSource as DataTable;

                // Set columns caption
                for (int i = 0; i < dataGridView.Columns.Count; i++)
                {
                    var currentColumn = dataGridView.Columns[i];
                    currentColumn.HeaderText = datatable.Columns[currentColumn.Name].Caption;
                    currentColumn.Resizable = DataGridViewTriState.True;
                    currentColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;

                    // To choose the alignment, the i-th preview column is paired by position with
                    // the i-th column definition.
                    var column = _viewModel.Columns[i];
                    var style = currentColumn.DefaultCellStyle;
                    if (!IsRightAlign(column))
                    {
                        style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                    }
                    else
                    {
                        style.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                }
            }
        }

        /// <summary>
        /// Right-aligns the six numeric column types. A null column or any non-numeric type is
        /// left-aligned. For example, Double gives true.
        /// </summary>
        private bool IsRightAlign(CsvColumnViewModel column)
        {
            if (column == null)
            {
                return false;
            }

            switch (column.Type)
            {
                case CsvConnectionString.ColumnType.Decimal:
                case CsvConnectionString.ColumnType.Integer:
                case CsvConnectionString.ColumnType.Single:
                case CsvConnectionString.ColumnType.Double:
                case CsvConnectionString.ColumnType.BigInteger:
                case CsvConnectionString.ColumnType.Byte:
                    return true;
            }
            return false;
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            var hdrLbl = ControlFactory.Header(DataBindingWizardResources.CsvDatasetHeader);
            var flGrp = CreateFieldsGroupBox();
            flGrp.Dock = DockStyle.Fill;

            var prGrp = CreatePreviewGroupBox();
            prGrp.Dock = DockStyle.Fill;

            var tableLayoutPanel = ControlFactory.VStack(hdrLbl, flGrp, prGrp);
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));

            this.Controls.Add(tableLayoutPanel);
            ResumeLayout(true);
        }

        private void SubscribeToModelChanges()
        {
            // Keeps the preview grid's data source and the model's PreviewTable in step in both
            // directions. A source that is not a DataTable is stored as null.
            _viewModel.TwoWayBind(
                _previewDataGridView,
                m => m.PreviewTable,
                (m, v) => m.PreviewTable = v as DataTable,
                new DataGridDataSourceAdapter(_previewDataGridView));
        }

        private void FieldsDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Acts only after a combo cell was entered or an edit ended, and only when the
            // remembered cell is a real data cell rather than a header.
            if (_resetCell && sender is DataGridView dataGridView && _currentCell != null && _currentCell.RowIndex != -1 && _currentCell.ColumnIndex != -1)
            {
                // The flag is cleared first because setting CurrentCell below raises
                // SelectionChanged again, which would otherwise repeat this block.
                _resetCell = false;
                CommitChanges(dataGridView);
                dataGridView.CurrentCell = _currentCell;

                // For a type cell, editing starts and the list opens at once, so one click is
                // enough to choose a type.
                if (dataGridView.Columns[_fieldsDataGridView.CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn)
                {
                    dataGridView.BeginEdit(true);
                    if (dataGridView.EditingControl is ComboBox comboBoxEditor)
                    {
                        comboBoxEditor.DroppedDown = true;
                    }
                }
            }
        }

        private void FieldsDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Any ended edit asks the next selection change to commit and go back to the last
            // entered cell.
            _resetCell = true;
        }

        private void BindData()
        {
            _previewDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(OnDataBindingComplete_DataGridView);
            _previewDataGridView.RowTemplate.Height = CalculateHeightDpi(_previewDataGridView.RowTemplate.Height);

            bool allowUserModification = GetColumnModificationMode();
            var columnFields = GetFieldsDataGridViewColumn();

            // Columns are added before the data source is set, so the bound grid uses them instead
            // of generating its own.
            _fieldsDataGridView.Columns.AddRange(columnFields);
            _fieldsDataGridView.AllowUserToAddRows = allowUserModification;
            _fieldsDataGridView.AllowUserToDeleteRows = allowUserModification;
            _fieldsDataGridView.CellEnter += new DataGridViewCellEventHandler(FieldsDataGridView_CellEnter);
            _fieldsDataGridView.CurrentCellDirtyStateChanged += new EventHandler(FieldsDataGridView_CurrentCellDirtyStateChanged);
            _fieldsDataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(FieldsDataGridView_EditingControlShowing);
            _fieldsDataGridView.CellParsing += new DataGridViewCellParsingEventHandler(FieldsDataGridView_CellParsing);
            _fieldsDataGridView.SelectionChanged += new EventHandler(FieldsDataGridView_SelectionChanged);
            _fieldsDataGridView.CellEndEdit += new DataGridViewCellEventHandler(FieldsDataGridView_CellEndEdit);

            _fieldsDataGridView.RowTemplate.Height = CalculateHeightDpi(_fieldsDataGridView.RowTemplate.Height);
            var bindingSource = new BindingSource(_viewModel.Columns, null)
            {
                AllowNew = allowUserModification
            };
            _fieldsDataGridView.DataSource = bindingSource;
        }

        private void FieldsDataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            // Checks run only for fixed-length data and a real column. Other data types are left
            // to the grid's normal parsing.
            if (!(sender is DataGridView dataGridView) || _viewModel.DataType != CsvDataType.FixedLength || dataGridView.CurrentCell.ColumnIndex == -1)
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

        private void ValidateNameColumn(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {
                // A null or blank name goes to the catch block, which shows an error and puts a
                // name back instead of storing an empty one.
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

                // The cell's shown value, which still holds the old name, is kept when there is
                // one. Otherwise a name is generated from the names already in Columns.
                if (sender is DataGridView dataGridView && dataGridView.CurrentCell?.RowIndex != -1 && dataGridView.CurrentCell?.ColumnIndex != -1 && dataGridView.CurrentCell?.FormattedValue != null)
                {
                    e.Value = dataGridView.CurrentCell.FormattedValue.ToString();
                }
                else
                {
                    e.Value = _viewModel.GenerateColumnName(_viewModel.Columns.Select(c => c?.Name));
                }

                // ParsingApplied tells the grid to use this e.Value rather than parse the typed
                // text itself.
                e.ParsingApplied = true;
            }
        }

        private void ValidateWidthColumn(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {
                // Text that is not a number, or is too large for Int32, makes Convert.ToInt32
                // throw, and zero or less throws here, so all three cases reach the catch. For
                // example, "0" and "3000000000" both end with a width of 1.
                if (Convert.ToInt32(e.Value) <= 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                // The message states the allowed range as 1 to 2147483647.
                var message = DataBindingWizardResources.CSVFixedColumnWidthOverflowError
                    .Replace("%MIN_VALUE", 1.ToString())
                    .Replace("%MAX_VALUE", int.MaxValue.ToString());
                _viewModel.ShowError(DataBindingWizardResources.CSVRangeError, message);
                e.Value = 1;
                e.ParsingApplied = true;
            }
        }

        private void FieldsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (sender is DataGridView dataGridView)
            {
                CommitChanges(dataGridView);
            }
        }

        /// <summary>
        /// Commits a pending combo-box choice at once, so a type picked from the list reaches the
        /// view model without the user leaving the cell. Text edits are left to be committed as
        /// usual.
        /// </summary>
        private void CommitChanges(DataGridView dataGridView)
        {
            if(dataGridView == null)
            {
                return;
            }
            if (dataGridView.EditingControl is ComboBox && dataGridView.IsCurrentCellDirty)
            {
                dataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void FieldsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells carry index -1, so only a real cell in a combo column sets the reset
            // flag.
            bool isCellItemsSelected = e.RowIndex != -1 && e.ColumnIndex != -1;
            if (sender is DataGridView dataGridView)
            {
                _currentCell = dataGridView[e.ColumnIndex, e.RowIndex];

                if (dataGridView.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn && isCellItemsSelected)
                {
                    _resetCell = true;
                }
            }
        }
        /// <summary>
        /// Scales a height given at 96 DPI to the control's DPI and drops any fraction. For
        /// example, 22 becomes 33 at 144 DPI and 27 at 120 DPI.
        /// </summary>
        private int CalculateHeightDpi(int height)
        {
            return (int)(height * this.DeviceDpi / 96d);
        }
    }
}
