/*
 * Builds a designer panel for editing the fields of a CSV dataset and showing a preview of its
 * data. The fields grid is bound through a BindingSource to the view model's Columns list. Its
 * column set and whether rows can be added or deleted depend on the view model's data type. The
 * preview grid is two-way bound to the view model's PreviewTable and restyled after each binding
 * pass. Grid events work together to commit combo box edits immediately, reopen the type drop-down
 * after an edit, and, in fixed mode, filter and repair name and width input.
 */
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.BI.Data.DataProviders.Csv;
using CoreResources = GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core.Resources;
using DataBindingResources = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class CsvDataSetEditor : BindingPanelBase
    {
#nullable disable
        /// <summary>
        /// The constructor order matters: InitializeComponent creates both grids, which BindData
        /// and SubscribeToModelChanges then use.
        /// </summary>
        public CsvDataSetEditor(BindingContext viewData, CsvDataSetViewModel viewModel)
          : base(viewData)
        {
            // The check runs before any UI is built, because both column creation and data binding
            // read the view model.
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            this._viewModel = viewModel;
            this.InitializeComponent();
            this.BindData();
            this.SubscribeToModelChanges();
        }

        /// <summary>
        /// In fixed mode the width column sits between name and type, so it has index 1. The key
        /// filter and the parsing switch rely on that index.
        /// </summary>
        private DataGridViewColumn[] GetFieldsDataGridViewColumn()
        {
            DataGridViewTextBoxColumn textBoxColumn = new DataGridViewTextBoxColumn();
            textBoxColumn.HeaderText = DataBindingResources.CSVFieldNameCaption;
            textBoxColumn.DataPropertyName = "Name";
            DataGridViewComboBoxColumn comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.HeaderText = DataBindingResources.CSVFieldTypeCaption;
            comboBoxColumn.DataPropertyName = "Type";
            // The type drop-down offers only the values the view model returns as allowed types.
            comboBoxColumn.DataSource = (object)this._viewModel.GetAllowedTypes();
            if (this._viewModel.DataType == CsvDataType.Fixed)
            {
                DataGridViewTextBoxColumn viewTextBoxColumn = new DataGridViewTextBoxColumn();
                viewTextBoxColumn.HeaderText = DataBindingResources.CSVFieldWidthCaption;
                viewTextBoxColumn.DataPropertyName = "Width";
                return new DataGridViewColumn[3]
                {
          (DataGridViewColumn) textBoxColumn,
          (DataGridViewColumn) viewTextBoxColumn,
          (DataGridViewColumn) comboBoxColumn
                };
            }
            return new DataGridViewColumn[2]
            {
        (DataGridViewColumn) textBoxColumn,
        (DataGridViewColumn) comboBoxColumn
            };
        }

        /// <summary>
        /// Returns true for any data type other than Delimited, and that result decides whether the
        /// user may add or delete field rows.
        /// </summary>
        private bool GetColumnModificationMode()
        {
            return this._viewModel.DataType != CsvDataType.Delimited;
        }

        private GroupBox CreateFieldsGroupBox()
        {
            this._fieldsDataGridView = Ui.DataGridView((object)null, (Action<DataGridView>)(a =>
            {
                // Columns are not generated from the data source, because BindData adds them by
                // hand with their DataPropertyName mappings.
                a.AutoGenerateColumns = false;
                a.MultiSelect = false;
                a.AllowUserToResizeColumns = false;
                a.AllowUserToResizeRows = false;
                a.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                a.Name = "dataGridViewFields";
                a.TabIndex = 0;
            }));
            TableLayoutPanel tableLayoutPanel = Ui.TableLayoutEditors(
                new ColumnStyle[1] { Ui.ColumnPercent(100.0) },
                new Control[1][] { new Control[1] { this._fieldsDataGridView } });
            tableLayoutPanel.Dock = DockStyle.Fill;
            // The only row is switched to 100 percent so the grid fills the group box.
            tableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100f);
            return Ui.Group(DataBindingResources.CsvDataSetFieldsGroupCaption, (Control)tableLayoutPanel);
        }

        private GroupBox CreatePreviewGroupBox()
        {
            this._previewDataGridView = Ui.DataGridView((object)null, (Action<DataGridView>)(a =>
            {
                a.AllowUserToAddRows = false;
                a.AllowUserToResizeRows = false;
                a.AllowUserToResizeColumns = false;
                a.MultiSelect = false;
                // The preview grid is read-only and never adds rows, so it only displays the table
                // the view model supplies.
                a.ReadOnly = true;
                a.Name = "dataGridViewPreview";
                a.TabIndex = 1;
            }));
            TableLayoutPanel tableLayoutPanel = Ui.TableLayoutEditors(
                new ColumnStyle[1] { Ui.ColumnPercent(100.0) },
                new Control[1][] { new Control[1] { this._previewDataGridView } });
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100f);
            return Ui.Group(DataBindingResources.CsvDataSetPreviewGroupCaption, (Control)tableLayoutPanel);
        }

        private void FieldsDataGridView_EditingControlShowing(
          object sender,
          DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses one editing control across cells, so the handler is removed first.
            // Without this, handlers would stack up, or the digit filter would stay attached when
            // a name cell is edited.
            e.Control.KeyPress -= new KeyPressEventHandler(this.WidthColumn_KeyPress);
            // The filter applies only to a text box editor in column 1 while the data type is
            // Fixed, which is the width column.
            if (!(sender is DataGridView dataGridView) || this._viewModel.DataType != CsvDataType.Fixed || dataGridView.CurrentCell.ColumnIndex != 1 || !(e.Control is TextBox))
                return;
            e.Control.KeyPress += new KeyPressEventHandler(this.WidthColumn_KeyPress);
        }

        private void WidthColumn_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as backspace pass through, so editing keys keep working. Any
            // other non-digit is suppressed by marking the key handled.
            if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
                return;
            e.Handled = true;
        }

        private void OnDataBindingComplete_DataGridView(object sender, EventArgs e)
        {
            if (!(sender is DataGridView dataGridView))
                return;
            // The grid column's name is used to find the DataTable column of the same name and
            // take its caption as the header.
            DataTable dataSource = dataGridView.DataSource as DataTable;
            for (int index = 0; index < dataGridView.Columns.Count; ++index)
            {
                DataGridViewColumn column = dataGridView.Columns[index];
                column.HeaderText = dataSource.Columns[column.Name].Caption;
                column.Resizable = DataGridViewTriState.True;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                // The grid column and the view model column are paired by position. A preview
                // column at index 2 takes its alignment from Columns[2].
                if (this.IsRightAlign(this._viewModel.Columns[index]))
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                else
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
        }

        /// <summary>
        /// Right-aligns the signed integer and floating-point types listed. A null model or any
        /// other type is left-aligned.
        /// </summary>
        private bool IsRightAlign(CsvColumnViewModel viewModel)
        {
            if (viewModel == null)
                return false;
            switch (viewModel.Type)
            {
                case CsvConnectionString.ColumnType.SByte:
                case CsvConnectionString.ColumnType.Int16:
                case CsvConnectionString.ColumnType.Int32:
                case CsvConnectionString.ColumnType.Int64:
                case CsvConnectionString.ColumnType.Single:
                case CsvConnectionString.ColumnType.Double:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The header row sizes itself, and the fields and preview groups split the remaining
        /// height 50/50. SuspendLayout and ResumeLayout batch the layout passes.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            Control header = Ui.Header(DataBindingResources.CsvDatasetHeader);
            GroupBox groupBox1 = this.CreateFieldsGroupBox();
            groupBox1.Dock = DockStyle.Fill;
            GroupBox groupBox2 = this.CreatePreviewGroupBox();
            groupBox2.Dock = DockStyle.Fill;
            TableLayoutPanel tableLayoutPanel = Ui.VStack((IList<Control>)new Control[3]
            {
        header,
        (Control) groupBox1,
        (Control) groupBox2
            });
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.Controls.Add((Control)tableLayoutPanel);
            this.ResumeLayout(true);
        }

        private void SubscribeToModelChanges()
        {
            // The getter pushes PreviewTable into the preview grid through the adapter. The setter
            // writes back with an "as" cast, so a data source that is not a DataTable is stored as
            // null.
            BindingExtensions.TwoWayBind<DataGridView, CsvDataSetViewModel, object>(
                this._viewModel,
                this._previewDataGridView,
                m => m.PreviewTable,
                (a, b) => a.PreviewTable = b as DataTable,
                (ControlAdapter<object>)new DataGridDataSourceAdapter(this._previewDataGridView));
        }

        /// <summary>
        /// Runs after an edit ends or after a combo box cell is entered. It commits any pending
        /// combo box value, restores the remembered cell, and opens its drop-down.
        /// </summary>
        private void FieldsDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (!this._resetCell || !(sender is DataGridView dataGridView) || this._currentCell == null || this._currentCell.RowIndex == -1 || this._currentCell.ColumnIndex == -1)
                return;
            // The flag is cleared before CurrentCell is assigned, because that assignment can
            // raise SelectionChanged again and would otherwise re-enter this logic.
            this._resetCell = false;
            this.CommitChanges(dataGridView);
            dataGridView.CurrentCell = this._currentCell;
            if (!(((DataGridViewBand)dataGridView.Columns[this._fieldsDataGridView.CurrentCell.ColumnIndex]) is DataGridViewComboBoxColumn))
                return;
            // Passing true selects the cell content. Setting DroppedDown opens the list so the
            // user can pick a type at once.
            dataGridView.BeginEdit(true);
            if (!(dataGridView.EditingControl is ComboBox))
                return;
            ((ComboBox)dataGridView.EditingControl).DroppedDown = true;
        }

        private void FieldsDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Marks that the next selection change should return to the edited cell.
            this._resetCell = true;
        }

        private void BindData()
        {
            this._previewDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.OnDataBindingComplete_DataGridView);
            bool columnModificationMode = this.GetColumnModificationMode();
            DataGridViewColumn[] columns = this.GetFieldsDataGridViewColumn();
            // The columns are added before the DataSource is set, so binding fills them through
            // their DataPropertyName values instead of generating new ones.
            this._fieldsDataGridView.Columns.AddRange(columns);
            this._fieldsDataGridView.AllowUserToAddRows = columnModificationMode;
            this._fieldsDataGridView.AllowUserToDeleteRows = columnModificationMode;
            this._fieldsDataGridView.CellEnter += new DataGridViewCellEventHandler(this.FieldsDataGridView_CellEnter);
            this._fieldsDataGridView.CurrentCellDirtyStateChanged += new EventHandler(this.FieldsDataGridView_CurrentCellDirtyStateChanged);
            this._fieldsDataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.FieldsDataGridView_EditingControlShowing);
            this._fieldsDataGridView.CellParsing += new DataGridViewCellParsingEventHandler(this.FieldsDataGridView_CellParsing);
            this._fieldsDataGridView.SelectionChanged += new EventHandler(this.FieldsDataGridView_SelectionChanged);
            this._fieldsDataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.FieldsDataGridView_CellEndEdit);
            // AllowNew on the BindingSource matches the grid's add-row setting, so a new row can
            // be created only when column modification mode is on.
            this._fieldsDataGridView.DataSource = (object)new BindingSource((object)this._viewModel.Columns, (string)null)
            {
                AllowNew = columnModificationMode
            };
        }

        private void FieldsDataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            // Parsing checks run only in fixed mode. Column 0 is the name and column 1 is the
            // width, following the fixed-mode column order.
            if (!(sender is DataGridView dataGridView) || this._viewModel.DataType != CsvDataType.Fixed || dataGridView.CurrentCell.ColumnIndex == -1)
                return;
            switch (dataGridView.CurrentCell.ColumnIndex)
            {
                case 0:
                    this.ValidateNameColumn(sender, e);
                    break;
                case 1:
                    this.ValidateWidthColumn(sender, e);
                    break;
            }
        }

        private void ValidateNameColumn(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {
                // An empty or whitespace value throws, so control jumps to the catch block that
                // repairs the value.
                if (e.Value == null || string.IsNullOrWhiteSpace(e.Value.ToString()))
                    throw new Exception();
            }
            catch
            {
                this._viewModel.ShowError(DataBindingResources.CSVColumnNamingError, DataBindingResources.CSVColumnDoNotMustEmpty);
                // When the current cell still has a formatted value, the cell keeps that value.
                // For example, clearing "Price" puts "Price" back.
                if (sender is DataGridView dataGridView && dataGridView.CurrentCell?.RowIndex != -1 && dataGridView.CurrentCell?.ColumnIndex != -1 && dataGridView.CurrentCell?.FormattedValue != null)
                    e.Value = (object)dataGridView.CurrentCell.FormattedValue.ToString();
                else
                    e.Value = (object)this._viewModel.GenerateColumnName((IEnumerable<string>)Enumerable.Select<CsvColumnViewModel, string>((IEnumerable<CsvColumnViewModel>)this._viewModel.Columns, column => column?.Name));
                e.ParsingApplied = true;
            }
        }

        private void ValidateWidthColumn(object sender, DataGridViewCellParsingEventArgs e)
        {
            try
            {
                // Convert.ToInt32 returns 0 for null and throws on text that is not numeric or
                // does not fit in an int. All of these, and any value of 0 or below, reach the
                // catch block.
                if (Convert.ToInt32(e.Value) <= 0)
                    throw new Exception();
            }
            catch
            {
                // The placeholders become "1" and the value of int.MaxValue, 2147483647. For
                // example, entering "0" or "abc" shows this error and stores 1.
                string str = DataBindingResources.CSVFixedColumnWidthOverflowError.Replace("%MIN_VALUE", 1.ToString()).Replace("%MAX_VALUE", int.MaxValue.ToString());
                this._viewModel.ShowError(DataBindingResources.CSVRangeError, str);
                e.Value = (object)1;
                e.ParsingApplied = true;
            }
        }

        private void FieldsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (!(sender is DataGridView dataGridView))
                return;
            // Committing on every dirty change pushes a combo box choice to the bound view model
            // without the user leaving the cell.
            this.CommitChanges(dataGridView);
        }

        private void CommitChanges(DataGridView combobox)
        {
            // Only a dirty cell edited through a ComboBox is committed. Text cells keep the normal
            // commit on end of edit.
            if (combobox == null || !(combobox.EditingControl is ComboBox) || !combobox.IsCurrentCellDirty)
                return;
            combobox.EndEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void FieldsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            bool flag = e.RowIndex != -1 && e.ColumnIndex != -1;
            if (!(sender is DataGridView dataGridView))
                return;
            // The entered cell is remembered so that FieldsDataGridView_SelectionChanged can move
            // back to it.
            this._currentCell = dataGridView[e.ColumnIndex, e.RowIndex];
            // The reset flag is set only for a valid cell in a combo box column, so the drop-down
            // reopens for type cells only.
            if (!(((DataGridViewBand)dataGridView.Columns[e.ColumnIndex]) is DataGridViewComboBoxColumn) || !flag)
                return;
            this._resetCell = true;
        }
    }
}
