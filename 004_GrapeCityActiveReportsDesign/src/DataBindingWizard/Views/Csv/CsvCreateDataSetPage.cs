/*
 * Wizard page where the fields of a CSV data set are edited in one grid while a second, read-only
 * grid previews the parsed rows. The fields grid is bound to the view model's Columns through a
 * BindingSource, and the preview grid follows PreviewTable through a two-way binding. DataType
 * decides the layout: fixed-length data gets a Width column between Name and Type, and only
 * non-delimited data allows adding or deleting fields. Edits are checked in CellParsing, and type
 * combo boxes commit at once and reopen their list when selection moves.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using CsvColumnViewModel = GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels.CsvColumnViewModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Csv;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Csv
{
	internal class CsvCreateDataSetPage : DataWizardPanel
	{
		DataGridView _previewDataGridView;
		readonly CsvDataSetViewModel _viewModel;
		DataGridView _fieldsDataGridView;
		/// <summary>
		/// Last cell entered in the fields grid; SelectionChanged moves the current cell back to
		/// it.
		/// </summary>
		DataGridViewCell _currentCell;
		/// <summary>
		/// One-shot flag, armed by entering a type cell or ending any edit and cleared by the next
		/// SelectionChanged that acts on it.
		/// </summary>
		bool _resetCell = false;

		public CsvCreateDataSetPage(DataWizardUiFactory ui, CsvDataSetViewModel viewModel) : base(ui)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			// InitializeComponent must run first because it creates both grids that BindData and
			// SubscribeToModelChanges wire up.
			InitializeComponent();
			BindData();
			SubscribeToModelChanges();
		}

		/// <summary>
		/// Column order matters. Index 0 is always Name, and index 1 is Width only in Fixed mode
		/// and the type combo otherwise; EditingControlShowing and CellParsing rely on these
		/// positions.
		/// </summary>
		DataGridViewColumn[] GetFieldsDataGridViewColumn()
		{
			var fieldNameColumn = new DataGridViewTextBoxColumn
			{
				HeaderText = DataBindingWizardResources.CSVFieldNameCaption,
				DataPropertyName = nameof(CsvColumnViewModel.Name),
			};

			var fieldDataTypeColumn = new DataGridViewComboBoxColumn
			{
				HeaderText = DataBindingWizardResources.CSVFieldTypeCaption,
				DataPropertyName = nameof(CsvColumnViewModel.Type),
				DataSource = _viewModel.GetAllowedTypes(),
			};

			if (_viewModel.DataType == CsvDataType.Fixed)
			{
				var fieldWidthColumn = new DataGridViewTextBoxColumn
				{
					HeaderText = DataBindingWizardResources.CSVFieldWidthCaption,
					DataPropertyName = nameof(CsvColumnViewModel.Width),
				};

				return new DataGridViewColumn[] { fieldNameColumn, fieldWidthColumn, fieldDataTypeColumn };
			}

			return new DataGridViewColumn[] { fieldNameColumn, fieldDataTypeColumn };
		}

		/// <summary>
		/// True for every data type except Delimited, so for delimited data the grid offers neither
		/// a new-row line nor row deletion.
		/// </summary>
		bool GetColumnModificationMode()
		{
			return _viewModel.DataType != CsvDataType.Delimited;
		}

		GroupBox CreateFieldsGroupBox()
		{
			_fieldsDataGridView = DataWizardUiFactory.DataGridView(null,
				d =>
				{
					d.AutoGenerateColumns = false;
					d.MultiSelect = false;
					d.AllowUserToResizeColumns = false;
					d.AllowUserToResizeRows = false;
					d.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
					d.Name = "dataGridViewFields";
					d.TabIndex = 0;
				});

			TableLayoutPanel fieldsDataGridViewPanel = DataWizardUiFactory.TableLayoutEditors(
				new [] { DataWizardUiFactory.ColumnPercent(100) },
				new [] { new Control[] { _fieldsDataGridView } }
			);

			fieldsDataGridViewPanel.Dock = DockStyle.Fill;
			fieldsDataGridViewPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100);
			return DataWizardUiFactory.Group(DataBindingWizardResources.CsvDataSetFieldsGroupCaption, fieldsDataGridViewPanel);
		}

		GroupBox CreatePreviewGroupBox()
		{
			_previewDataGridView = DataWizardUiFactory.DataGridView(null,
				d =>
				{
					d.AllowUserToAddRows = false;
					d.AllowUserToResizeRows = false;
					d.AllowUserToResizeColumns = false;
					d.MultiSelect = false;
					d.ReadOnly = true;
					d.Name = "dataGridViewPreview";
					d.TabIndex = 1;
				});

			TableLayoutPanel previewDataGridViewPanel = DataWizardUiFactory.TableLayoutEditors(
				new[] { DataWizardUiFactory.ColumnPercent(100) },
				new [] { new Control[] { _previewDataGridView } }
			);

			previewDataGridViewPanel.Dock = DockStyle.Fill;
			previewDataGridViewPanel.RowStyles[0] = new RowStyle(SizeType.Percent, 100);
			return DataWizardUiFactory.Group(DataBindingWizardResources.CsvDataSetPreviewGroupCaption, previewDataGridViewPanel);
		}

		/// <summary>
		/// DataGridView reuses editing controls across cells, so the key filter is detached first.
		/// Otherwise a text box that once edited Width would keep rejecting letters in the Name
		/// column.
		/// </summary>
		private void FieldsDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			e.Control.KeyPress -= WidthColumn_KeyPress;
			if (sender is DataGridView fieldsDataGridView &&
				_viewModel.DataType == CsvDataType.Fixed &&
				fieldsDataGridView.CurrentCell.ColumnIndex == 1 &&
				e.Control is TextBox fieldWidthColumnCell)
			{
				fieldWidthColumnCell.KeyPress += WidthColumn_KeyPress;
			}
		}

		void WidthColumn_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters such as Backspace pass; anything that is not a digit, including a
			// minus sign, is swallowed.
			if (!(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar)))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Retitles preview columns with their DataTable captions and right-aligns numeric ones;
		/// preview column i is paired with view model column i by position.
		/// </summary>
		void OnDataBindingComplete_DataGridView(object sender, EventArgs e)
		{
			if (!(sender is DataGridView dataGridView))
			{
				return;
			}

			var dataTable = dataGridView.DataSource as DataTable;
			for (int i = 0; i < dataGridView.Columns.Count; i++)
			{
				DataGridViewColumn dataGridColumn = dataGridView.Columns[i];
				dataGridColumn.HeaderText = dataTable.Columns[dataGridColumn.Name].Caption;
				dataGridColumn.Resizable = DataGridViewTriState.True;
				dataGridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				var column = _viewModel.Columns[i];
				if (!IsRightAlign(column))
				{
					dataGridColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				} else
				{
					dataGridColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				}
			}
		}

		/// <summary>
		/// Only the five numeric column types align right; a null column or any other type aligns
		/// left.
		/// </summary>
		bool IsRightAlign(CsvColumnViewModel column)
		{
			if (column == null)
				return false;

			switch (column.Type)
			{
				case CsvConnectionString.ColumnType.Integer:
				case CsvConnectionString.ColumnType.Long:
				case CsvConnectionString.ColumnType.Float:
				case CsvConnectionString.ColumnType.Decimal:
				case CsvConnectionString.ColumnType.Double:
					return true;
				default:
					return false;
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			var header = DataWizardUiFactory.Header(DataBindingWizardResources.CsvDatasetHeader);

			GroupBox fieldsGroupBox = CreateFieldsGroupBox();
			fieldsGroupBox.Dock = DockStyle.Fill;

			GroupBox previewGroupBox = CreatePreviewGroupBox();
			previewGroupBox.Dock = DockStyle.Fill;

			var panel = DataWizardUiFactory.VStack(new Control[] { header, fieldsGroupBox, previewGroupBox });
			panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			panel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			panel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			Controls.Add(panel);
			ResumeLayout(true);
		}

		private void SubscribeToModelChanges()
		{
			// When the binding writes back, a grid data source that is not a DataTable becomes
			// null in PreviewTable.
			_viewModel.TwoWayBind(_previewDataGridView, m => m.PreviewTable,
				(m, cb) => m.PreviewTable = cb as DataTable,
				new DataGridDataSourceAdapter(_previewDataGridView));
		}

		/// <summary>
		/// After an edit ends or a type cell is entered, this commits a pending combo choice and
		/// returns selection to the recorded cell. In a combo column it then starts editing with
		/// the list dropped down. The flag is cleared first because assigning CurrentCell raises
		/// SelectionChanged again.
		/// </summary>
		private void FieldsDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (_resetCell && sender is DataGridView dataGridView && _currentCell != null && _currentCell.RowIndex != -1 && _currentCell.ColumnIndex != -1)
			{
				_resetCell = false;
				CommitChanges(dataGridView);
				dataGridView.CurrentCell = _currentCell;

				if (dataGridView.Columns[_fieldsDataGridView.CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn)
				{
					dataGridView.BeginEdit(true);

					if (dataGridView.EditingControl is ComboBox)
						((ComboBox)dataGridView.EditingControl).DroppedDown = true;
				}
			}
		}

		private void FieldsDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			_resetCell = true;
		}

		/// <summary>
		/// Row heights are scaled from 96 DPI. AllowUserToAddRows and the BindingSource's AllowNew
		/// both follow GetColumnModificationMode, so the new-row line and the creation of new items
		/// agree.
		/// </summary>
		private void BindData()
		{
			_previewDataGridView.DataBindingComplete += OnDataBindingComplete_DataGridView;
			_previewDataGridView.RowTemplate.Height = CalculateHeightDpi(_previewDataGridView.RowTemplate.Height);
			bool columnModificationMode = GetColumnModificationMode();
			var columns = GetFieldsDataGridViewColumn();
			_fieldsDataGridView.Columns.AddRange(columns);
			_fieldsDataGridView.AllowUserToAddRows = columnModificationMode;
			_fieldsDataGridView.AllowUserToDeleteRows = columnModificationMode;
			_fieldsDataGridView.CellEnter += FieldsDataGridView_CellEnter;
			_fieldsDataGridView.CurrentCellDirtyStateChanged += FieldsDataGridView_CurrentCellDirtyStateChanged;
			_fieldsDataGridView.EditingControlShowing += FieldsDataGridView_EditingControlShowing;
			_fieldsDataGridView.CellParsing += FieldsDataGridView_CellParsing;
			_fieldsDataGridView.SelectionChanged += FieldsDataGridView_SelectionChanged;
			_fieldsDataGridView.CellEndEdit += FieldsDataGridView_CellEndEdit;
			_fieldsDataGridView.RowTemplate.Height = CalculateHeightDpi(_fieldsDataGridView.RowTemplate.Height);

			var dataSource = new BindingSource(_viewModel.Columns, null);
			dataSource.AllowNew = columnModificationMode;
			_fieldsDataGridView.DataSource = dataSource;
		}

		/// <summary>
		/// Column 0 is Name in every mode; column 1 is Width only for fixed-length data.
		/// </summary>
		private void FieldsDataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			// A column index of -1 means no real cell is current, so nothing is validated.
			if (!(sender is DataGridView dataGridView) || dataGridView.CurrentCell.ColumnIndex == -1)
			{
				return;
			}

			switch (dataGridView.CurrentCell.ColumnIndex)
			{
				case 0:
					ValidateNameColumn(sender, e);
					break;
				case 1:
					if (_viewModel.DataType == CsvDataType.Fixed)
						ValidateWidthColumn(sender, e);
					break;
			}
		}

		/// <summary>
		/// The thrown exception only routes empty input into the recovery path. For example,
		/// clearing the name "Price" shows an error and puts back "Price", the cell's formatted
		/// value, which has not yet taken the edit. Without a usable current cell, a fresh name is
		/// generated from the existing names.
		/// </summary>
		private void ValidateNameColumn(object sender, DataGridViewCellParsingEventArgs e)
		{
			try
			{
				if (e.Value == null || string.IsNullOrWhiteSpace(e.Value.ToString()))
					throw new Exception();
			}
			catch
			{
				_viewModel.ShowError(DataBindingWizardResources.CSVColumnNamingError, DataBindingWizardResources.CSVColumnDoNotMustEmpty);

				if (sender is DataGridView dataGridView && dataGridView.CurrentCell?.RowIndex != -1 && dataGridView.CurrentCell?.ColumnIndex != -1 && dataGridView.CurrentCell?.FormattedValue != null)
				{
					e.Value = dataGridView.CurrentCell.FormattedValue.ToString();
				}
				else
				{
					e.Value = _viewModel.GenerateColumnName(_viewModel.Columns.Select(x => x?.Name));
				}

				e.ParsingApplied = true;
			}
		}

		/// <summary>
		/// Any value that does not convert to a positive int lands in the catch. "abc" or an empty
		/// string throws FormatException, "0" and "-5" throw explicitly, and "3000000000" throws
		/// OverflowException. Each case shows the range 1 to int.MaxValue and stores 1.
		/// </summary>
		private void ValidateWidthColumn(object sender, DataGridViewCellParsingEventArgs e)
		{
			try
			{
				if (Convert.ToInt32(e.Value) <= 0)
					throw new Exception();
			}
			catch
			{
				var errorMessage = DataBindingWizardResources.CSVFixedColumnWidthOverflowError
					.Replace("%MIN_VALUE", ((int)1).ToString())
					.Replace("%MAX_VALUE", int.MaxValue.ToString());
				_viewModel.ShowError(DataBindingWizardResources.CSVRangeError, errorMessage);

				e.Value = (int)1;
				e.ParsingApplied = true;
			}
		}

		/// <summary>
		/// Committing on every dirty change lets a combo choice reach the bound column without
		/// leaving the cell; CommitChanges ignores text edits, which commit normally.
		/// </summary>
		private void FieldsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if (!(sender is DataGridView))
			{
				return;
			}

			var dataGridView = (DataGridView)sender;
			CommitChanges(dataGridView);
		}

		void CommitChanges(DataGridView dataGridView)
		{
			if (dataGridView != null && dataGridView.EditingControl is ComboBox && dataGridView.IsCurrentCellDirty)
			{
				dataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void FieldsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			// Only entering a combo cell with valid indexes arms the reset; other cells are just
			// recorded.
			bool needSet = e.RowIndex != -1 && e.ColumnIndex != -1;
			if (!(sender is DataGridView))
			{
				return;
			}

			var dataGridView = (DataGridView)sender;
			_currentCell = dataGridView[e.ColumnIndex, e.RowIndex];

			if (dataGridView.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn && needSet)
			{
				_resetCell = true;
			}
		}

		/// <summary>
		/// Scales a 96-DPI pixel value to the control's current DeviceDpi (96 where the framework has no DeviceDpi, as
		/// CustomControlRenderer reads it).
		/// </summary>
		private int CalculateHeightDpi(int height)
		{
			// For example, a height of 22 at 120 DPI gives 2640 / 96.0 = 27.5, which is truncated
			// to 27; at 144 DPI the same height gives 33.
			return (int)(height * (GetType().GetProperty("DeviceDpi")?.GetValue(this) is int dpi ? dpi : 96) / 96.0);
		}
	}
}
