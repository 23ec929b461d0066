/*
 * Builds a data-set panel with two grids: a fields grid bound to the view model's column list, and
 * a read-only preview grid kept in sync with the model's PreviewTable. The constructor must call
 * InitializeComponent before BindData and SubscribeToModelChanges, because both use the grid
 * fields it assigns. Combo-box cells are handled through shared state: CellEnter records the cell,
 * CellEnter or CellEndEdit sets _resetCell, and SelectionChanged then commits the edit, restores
 * that cell and reopens its drop-down. In Fixed mode a Width column is added, width keystrokes are
 * filtered and name and width values are checked at parse time.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CsvFieldsEditor : BindingPanelBase
	{
		private DataGridView _previewDataGridView;
		private CsvDataSourceModel _viewModel;
		private DataGridView _fieldsDataGridView;
		/// <summary>
		/// Last cell entered in the fields grid; SelectionChanged moves the current cell back here
		/// while _resetCell is set.
		/// </summary>
		private DataGridViewCell? _currentCell;
		private bool _resetCell = false;

		public CsvFieldsEditor(ControlFactory tools, 
			CsvDataSourceModel viewModel) : base(tools)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

			InitializeComponent();

			BindData();

			SubscribeToModelChanges();
		}

		/// <summary>
		/// In Fixed mode Width sits between Name and Type, so it is column 1. EditingControlShowing
		/// and CellParsing depend on that position.
		/// </summary>
		private DataGridViewColumn[] GetFieldsDataGridViewColumn()
		{
			DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
			nameColumn.HeaderText = DataBindingWizardResources.CSVFieldNameCaption;
			nameColumn.DataPropertyName = nameof(CsvColumnViewModel.Name);

			DataGridViewComboBoxColumn typeColumn = new DataGridViewComboBoxColumn();
			typeColumn.HeaderText = DataBindingWizardResources.CSVFieldTypeCaption;
			typeColumn.DataPropertyName = nameof(CsvColumnViewModel.Type);
			typeColumn.DataSource = _viewModel.GetAllowedTypes();

			if (_viewModel.DataType == CsvDataType.Fixed)
			{
				DataGridViewTextBoxColumn widthColumn = new DataGridViewTextBoxColumn();
				widthColumn.HeaderText = DataBindingWizardResources.CSVFieldWidthCaption;
				widthColumn.DataPropertyName =
					nameof(CsvColumnViewModel.Width);

				return new DataGridViewColumn[] { nameColumn, widthColumn, typeColumn };
			}

			return new DataGridViewColumn[] { nameColumn, typeColumn };
		}

		/// <summary>
		/// Returns true for every data type except Delimited. The result controls row add, row
		/// delete and BindingSource.AllowNew.
		/// </summary>
		private bool GetColumnModificationMode()
		{
			return !(_viewModel.DataType == CsvDataType.Delimited);
		}

		private GroupBox CreateFieldsGroupBox()
		{
			_fieldsDataGridView = ControlFactory.DataGridView((object)null, (a) =>
			{
				// Turns off generated columns, so only the columns built by
				// GetFieldsDataGridViewColumn appear.
				a.AutoGenerateColumns = false;
				a.MultiSelect = false;
				a.AllowUserToResizeColumns = false;
				a.AllowUserToResizeRows = false;

				a.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

				a.Name = "dataGridViewFields";
				a.TabIndex = 0;
			});
			var wrapper = ControlFactory.TableLayoutEditors(new[]{ControlFactory.ColumnPercent(100)}, new[]
			{
				new Control[]{_fieldsDataGridView}
			});
			wrapper.Dock = DockStyle.Fill;
			// Lets the single row take all the height, so the grid fills its group box.
			wrapper.RowStyles[0] = new RowStyle(SizeType.Percent, 100.0f);
			return ControlFactory.Group(DataBindingWizardResources.CsvDataSetFieldsGroupCaption, wrapper);
		}

		private GroupBox CreatePreviewGroupBox()
		{
			_previewDataGridView = ControlFactory.DataGridView((object)null, (a) =>
			{
				a.AllowUserToAddRows = false;
				a.AllowUserToResizeRows = false;
				a.AllowUserToResizeColumns = false;
				a.MultiSelect = false;
				a.ReadOnly = true;
				a.Name = "dataGridViewPreview";
				a.TabIndex = 1;
			});
			var wrapper = ControlFactory.TableLayoutEditors(new[] { ControlFactory.ColumnPercent(100) }, new[]
			{
				new Control[]{_previewDataGridView}
			});
			wrapper.Dock = DockStyle.Fill;
			wrapper.RowStyles[0] = new RowStyle(SizeType.Percent, 100.0f);
			return ControlFactory.Group(DataBindingWizardResources.CsvDataSetPreviewGroupCaption, wrapper);
		}

		private void FieldsDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// Editing controls are reused between cells, so the handler is detached first. This
			// stops a name cell from inheriting the width filter and stops the filter being
			// attached twice.
			e.Control.KeyPress -= WidthColumn_KeyPress;
			if (sender is DataGridView dgw)
			{
				if (_viewModel.DataType == CsvDataType.Fixed &&
				    dgw.CurrentCell.ColumnIndex == 1)
				{
					if (e.Control is TextBox textBox)
					{
						textBox.KeyPress += WidthColumn_KeyPress;
					}
				}
			}
		}

		private void WidthColumn_KeyPress(object? sender, KeyPressEventArgs e)
		{
			// Lets control keys such as Backspace through and blocks everything except digits, so
			// minus signs and letters never reach the width cell.
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}
		private void OnDataBindingComplete_DataGridView(object sender, EventArgs e)
		{
			var dgw = sender as DataGridView;
			if (dgw == null)
				return;
			var dataTable = dgw.DataSource as DataTable;
			// Matches preview column i with _viewModel.Columns[i] by position, takes the header
			// from the DataTable column caption, and sets alignment from that model's Type.
			for (int i = 0; i < dgw.Columns.Count; i++)
			{
				var column = dgw.Columns[i];
				column.HeaderText = dataTable.Columns[column.Name].Caption;
				column.Resizable = DataGridViewTriState.True;
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				CsvColumnViewModel model = _viewModel.Columns[i];
				if (!IsRightAlign(model))
				{
					column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				}
				else
				{
					column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				}
			}
		}

		private bool IsRightAlign(CsvColumnViewModel model)
		{
			if (model == null)
			{
				return false;
			}

			var typeIndex = (int)model.Type;
			// Type values 2 through 7 inclusive align right; for example 5 aligns right, while 1
			// or 8 aligns left.
			return typeIndex >= 2 && typeIndex <= 7;
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			var connectionHeader = ControlFactory.Header(DataBindingWizardResources.CsvDatasetHeader);
			var fieldsGroupContent = CreateFieldsGroupBox();
			fieldsGroupContent.Dock = DockStyle.Fill;
			var previewGroupContent = CreatePreviewGroupBox();
			previewGroupContent.Dock = DockStyle.Fill;
			
			var wrapper = ControlFactory.VStack(connectionHeader, fieldsGroupContent, previewGroupContent);
			wrapper.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			wrapper.RowStyles.Add(new RowStyle(SizeType.Percent, 50.0f));
			wrapper.RowStyles.Add(new RowStyle(SizeType.Percent, 50.0f));
			Controls.Add(wrapper);

			ResumeLayout(true);
		}

		private void SubscribeToModelChanges()
		{
			// Two-way binding: the preview grid's DataSource follows PreviewTable. Going back to
			// the model, anything that is not a DataTable becomes null.
			_viewModel.TwoWayBind(_previewDataGridView,
				m => m.PreviewTable,
				(a, b) => a.PreviewTable = b as DataTable,
				new DataGridDataSourceAdapter(_previewDataGridView));
		}

		private void FieldsDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (_resetCell)
			{
				if (sender is DataGridView dgw)
				{
					if (_currentCell != null && _currentCell.RowIndex != -1 && _currentCell.ColumnIndex != -1)
					{
						// The flag is cleared before CurrentCell is assigned, because that
						// assignment raises SelectionChanged again; the second call then exits.
						_resetCell = false;
						CommitChanges(dgw);
						dgw.CurrentCell = _currentCell;
						if (dgw.Columns[_fieldsDataGridView.CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn)
						{
							// Starts editing at once and opens the list, so one click on a combo
							// cell shows its choices.
							dgw.BeginEdit(true);
							if (dgw.EditingControl is ComboBox comboBox)
							{
								comboBox.DroppedDown = true;
							}
						}
					}
				}
			}
		}

		private void FieldsDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Makes the next selection change return to the recorded cell and commit any pending
			// combo edit.
			_resetCell = true;
		}

		private void BindData()
		{
			_previewDataGridView.DataBindingComplete += OnDataBindingComplete_DataGridView;

			bool allowUserToDeleteRows = GetColumnModificationMode();
			var columns = GetFieldsDataGridViewColumn();
			_fieldsDataGridView.Columns.AddRange(columns);
			_fieldsDataGridView.AllowUserToAddRows = allowUserToDeleteRows;
			_fieldsDataGridView.AllowUserToDeleteRows = allowUserToDeleteRows;
			_fieldsDataGridView.CellEnter += FieldsDataGridView_CellEnter;
			_fieldsDataGridView.CurrentCellDirtyStateChanged += FieldsDataGridView_CurrentCellDirtyStateChanged;
			_fieldsDataGridView.EditingControlShowing += FieldsDataGridView_EditingControlShowing;
			_fieldsDataGridView.CellParsing += FieldsDataGridView_CellParsing;
			_fieldsDataGridView.SelectionChanged += FieldsDataGridView_SelectionChanged;
			_fieldsDataGridView.CellEndEdit += FieldsDataGridView_CellEndEdit;

			var bs = new BindingSource(_viewModel.Columns, null);
			bs.AllowNew = allowUserToDeleteRows;
			_fieldsDataGridView.DataSource = bs;
		}

		private void FieldsDataGridView_CellParsing(object? sender, DataGridViewCellParsingEventArgs e)
		{
			// Only Fixed mode is checked, column 0 as a name and column 1 as a width; Delimited
			// values parse without checks.
			if (!(sender is DataGridView dgw) || _viewModel.DataType != CsvDataType.Fixed || dgw.CurrentCell.ColumnIndex == -1)
				return;
			var columnIndex = dgw.CurrentCell.ColumnIndex;
			switch (columnIndex)
			{
				case 0:
					ValidateNameColumn(sender, e);
					break;
				case 1:
					ValidateWidthColumn(sender, e);
					break;
			}
		}

		private void ValidateNameColumn(object? sender, DataGridViewCellParsingEventArgs e)
		{
			try
			{
				if (e.Value == null ||
				    string.IsNullOrWhiteSpace(e.Value.ToString()))
				{
					// A null or whitespace-only name throws to reach the catch block. There the
					// cell keeps its previous formatted text, or gets a name generated from the
					// existing names, and ParsingApplied makes the grid accept e.Value as it is.
					throw new Exception();
				}
			}
			catch
			{
				_viewModel.ShowError(DataBindingWizardResources.CSVColumnNamingError,
					DataBindingWizardResources.CSVColumnDoNotMustEmpty);
				if (sender is DataGridView dgw &&
				    dgw.CurrentCell?.RowIndex != -1 &&
				    dgw.CurrentCell?.ColumnIndex != -1 &&
				    dgw.CurrentCell?.FormattedValue != null)
				{
					e.Value = dgw.CurrentCell.FormattedValue.ToString();
				}
				else
				{
					e.Value = _viewModel.GenerateColumnName(_viewModel.Columns.Select(cc => cc?.Name));
				}
				e.ParsingApplied = true;
			}
		}

		private void ValidateWidthColumn(object? sender, DataGridViewCellParsingEventArgs e)
		{
			try
			{
				// Non-numeric text and values above Int32.MaxValue make Convert throw, and zero or
				// negative values throw here. In every case the value becomes 1: "0", "abc" and
				// "3000000000" are all replaced by 1.
				if (Convert.ToInt32(e.Value) <= 0)
				{
					throw new Exception();
				}
				
			}
			catch
			{
				var error = DataBindingWizardResources.CSVFixedColumnWidthOverflowError.Replace("%MIN_VALUE", $"{1}")
					.Replace("%MAX_VALUE", $"{Int32.MaxValue}");
				_viewModel.ShowError(DataBindingWizardResources.CSVRangeError, error);
				e.Value = 1;
				e.ParsingApplied = true;
			}
		}

		private void FieldsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			var dgw = sender as DataGridView;
			if (dgw == null)
				return;
			// Commits combo-box changes as soon as the cell is dirty, so a new Type reaches the
			// model without leaving the cell.
			CommitChanges(dgw);
		}

		private void CommitChanges(DataGridView dgw)
		{
			if (dgw == null) return;
			// Only combo-box editors are committed early; text edits are committed when editing
			// ends in the normal way.
			if (dgw.EditingControl is ComboBox && dgw.IsCurrentCellDirty)
			{
				dgw.EndEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void FieldsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			var valid = e.RowIndex != -1 && e.ColumnIndex != -1;
			if (sender is not DataGridView dgw)
				return;
			// Records every cell entered, but sets _resetCell only for a valid cell in a combo-box
			// column.
			_currentCell = dgw[e.ColumnIndex, e.RowIndex];
			if (dgw.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn && valid)
			{
				_resetCell = true;
			}
		}
	}
}
