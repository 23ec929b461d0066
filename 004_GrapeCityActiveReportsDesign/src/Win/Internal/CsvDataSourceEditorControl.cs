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
	/// <summary>
	/// Default fields page.
	/// </summary>
	internal class CsvDataSourceEditorControl : BindableControl
	{
		/// <summary>
		/// Preview grid; its columns are generated from the bound preview table, and headers and
		/// alignment are set once binding completes.
		/// </summary>
		private DataGridView _previewDataGridView;
		private CsvDataSetModel _viewModel;
		private DataGridView _fieldsDataGridView;
		/// <summary>
		/// Cell entered last in the fields grid, reselected after an edit ends so a combo box cell
		/// reopens its drop-down.
		/// </summary>
		private DataGridViewCell _currentCell;

		/// <summary>
		/// Set when an edit ends or a combo box cell is entered; consumed by the next selection
		/// change.
		/// </summary>
		private bool _resetCell;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="ui">Platform-dependent presentation strategy.</param>
		/// <param name="viewModel">Source view model.</param>
		/// <exception cref="T:System.ArgumentNullException">Throw when <paramref name="viewModel"/> is null.</exception>
		public CsvDataSourceEditorControl(DesignControlFactory ui, CsvDataSetModel viewModel)
			: base(ui)
		{
			// The model must exist before the layout is built, because the column set depends on
			// its data type.
			this._viewModel = viewModel ?? throw new ArgumentNullException("viewModel");
			this.InitializeComponent();
			this.BindData();
			// Runs after the layout is built, so the preview grid exists when it is bound.
			this.SubscribeToModelChanges();
		}

		/// <summary>
		/// Returns an array of DataGridViewColumn objects corresponding to the data source columns.
		/// </summary>
		/// <returns></returns>
		private DataGridViewColumn[] GetFieldsDataGridViewColumn()
		{
			DataGridViewTextBoxColumn dataGridViewName = new DataGridViewTextBoxColumn
			{
				HeaderText = DataBindingWizardResources.CSVFieldNameCaption,
				DataPropertyName = "Name"
			};

			DataGridViewComboBoxColumn dataGridViewType = new DataGridViewComboBoxColumn
			{
				HeaderText = DataBindingWizardResources.CSVFieldTypeCaption,
				DataPropertyName = "Type",
				DataSource = _viewModel.GetAllowedTypes()
			};

			// Fixed-width data needs a width per field, placed between name and type, so the type
			// column moves from index 1 to index 2.
			if (_viewModel.DataType == CsvDataType.FixedWidth)
			{
				DataGridViewTextBoxColumn dataGridViewWidth = new DataGridViewTextBoxColumn
				{
					HeaderText = DataBindingWizardResources.CSVFieldWidthCaption,
					DataPropertyName = "Width"
				};

				return new DataGridViewColumn[] { dataGridViewName, dataGridViewWidth, dataGridViewType };
			}

			return new DataGridViewColumn[] { dataGridViewName, dataGridViewType };
		}

		/// <summary>
		/// Rows may be added or deleted only when the data is not delimited.
		/// </summary>
		private bool GetColumnModificationMode() =>
			_viewModel.DataType != CsvDataType.Delimited;

		/// <summary>
		/// Creates the fields section.
		/// </summary>
		/// <returns></returns>
		private GroupBox CreateFieldsGroupBox()
		{
			_fieldsDataGridView = DesignControlFactory.DataGridView(
				configureControl: d =>
				{
					d.AutoGenerateColumns = false;
					d.MultiSelect = false;
					d.AllowUserToResizeColumns = false;
					d.AllowUserToResizeRows = false;
					d.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
					d.Name = "dataGridViewFields";
					d.TabIndex = 0;
				});

			var dataGridView = DesignControlFactory.TableLayoutEditors(
				columnStyles:
					new[]
					{
						DesignControlFactory.ColumnPercent(100),
					},
				editors:
					new Control[][]
					{
						new[]
						{
							_fieldsDataGridView,
						},
					});

			dataGridView.Dock = DockStyle.Fill;
			dataGridView.RowStyles[0] = new RowStyle(SizeType.Percent, 100);

			return DesignControlFactory.Group(DataBindingWizardResources.CsvDataSetFieldsGroupCaption, dataGridView);
		}

		/// <summary>
		/// Creates the preview section.
		/// </summary>
		/// <returns></returns>
		private GroupBox CreatePreviewGroupBox()
		{
			_previewDataGridView = DesignControlFactory.DataGridView(
				configureControl: d =>
				{
					d.AllowUserToAddRows = false;
					d.AllowUserToResizeRows = false;
					d.AllowUserToResizeColumns = false;
					d.MultiSelect = false;
					d.ReadOnly = true;
					d.Name = "dataGridViewPreview";
					d.TabIndex = 1;
				});

			var dataGridView = DesignControlFactory.TableLayoutEditors(
				columnStyles:
					new[]
					{
						DesignControlFactory.ColumnPercent(100),
					},
				editors:
					new Control[][]
					{
						new[]
						{
							_previewDataGridView,
						},
					});

			dataGridView.Dock = DockStyle.Fill;
			dataGridView.RowStyles[0] = new RowStyle(SizeType.Percent, 100);

			return DesignControlFactory.Group(DataBindingWizardResources.CsvDataSetPreviewGroupCaption, dataGridView);
		}

		/// <summary>
		/// Allows only digits to be typed in the width column.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FieldsDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// Unhook first: the grid reuses editing controls, so without this a name cell could
			// keep the digit filter from an earlier width edit.
			e.Control.KeyPress -= WidthColumn_KeyPress;

			//A parameter values can be null, so we check it using casting in one if.
			if (sender is DataGridView dataGridView && _viewModel.DataType == CsvDataType.FixedWidth
				&& dataGridView.CurrentCell.ColumnIndex == 1 && e.Control is TextBox textBox)
			{
				// Index 1 is the width column only in fixed-width mode; in the other layout it
				// holds the type.
				textBox.KeyPress += WidthColumn_KeyPress;
			}
		}

		/// <summary>
		/// Cancels pressing keys not equal digits.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WidthColumn_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters such as backspace still pass, so typed text can be edited.
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Set the header text to the dataGridView columns.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDataBindingComplete_DataGridView(object sender, EventArgs e)
		{
			if (!(sender is DataGridView dataGridView))
				return;

			// This assumes the preview source is a DataTable whose column names match the grid
			// column names.
			var dataTable = dataGridView.DataSource as DataTable;

			for (int i = 0; i < dataGridView.Columns.Count; i++)
			{
				var col = dataGridView.Columns[i];
				col.HeaderText = dataTable.Columns[col.Name].Caption;
				col.Resizable = DataGridViewTriState.True;
				col.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
				// Preview columns are matched to field columns by position, so both must stay in
				// the same order.
				var column = _viewModel.Columns[i];

				if (!IsRightAlign(column))
					col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				else
					col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			}
		}

		private bool IsRightAlign(CsvColumnViewModel column)
		{
			if (column == null)
				return false;

			switch (column.Type)
			{
				// Only these numeric types are right-aligned; every other type, and a null column,
				// is left-aligned.
				case CsvConnectionString.ColumnType.Single:
				case CsvConnectionString.ColumnType.Double:
				case CsvConnectionString.ColumnType.Byte:
				case CsvConnectionString.ColumnType.SByte:
				case CsvConnectionString.ColumnType.UShort:
				case CsvConnectionString.ColumnType.Short:
					return true;
				default:
					return false;
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			var headerLabel = DesignControlFactory.Header(
				DataBindingWizardResources.CsvDatasetHeader);

			var fieldsGroupBox = this.CreateFieldsGroupBox();
			fieldsGroupBox.Dock = DockStyle.Fill;

			var previewGroupBox = this.CreatePreviewGroupBox();
			previewGroupBox.Dock = DockStyle.Fill;

			var rootLayout = DesignControlFactory.VStack(
				new Control[]
				{
					headerLabel,
					fieldsGroupBox,
					previewGroupBox
				});

			rootLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			rootLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			rootLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));

			this.Controls.Add(rootLayout);
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Subscribes to changes in the model.
		/// </summary>
		private void SubscribeToModelChanges()
		{
			_viewModel.TwoWayBind(_previewDataGridView, m => m.PreviewTable,
			(m, cb) => m.PreviewTable = cb as DataTable, new DataGridDataSourceAdapter(_previewDataGridView));
		}

		/// <summary>
		/// Restore behavior for cell selection in a <see cref="DataGridView"/>.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FieldsDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Only the first selection change after an edit or a combo box entry acts; the flag is
			// cleared before the cell is reselected.
			if (_resetCell)
			{
				if (sender is DataGridView dataGridView && _currentCell != null && _currentCell.RowIndex != -1 && _currentCell.ColumnIndex != -1)
				{
					_resetCell = false;
					// Commits a pending combo box value before the current cell moves back.
					CommitChanges(dataGridView);
					dataGridView.CurrentCell = _currentCell;

					//check if a cell with a combobox.
					if (dataGridView.Columns[_fieldsDataGridView.CurrentCell.ColumnIndex] is
						DataGridViewComboBoxColumn)
					{
						// Opening the editor and its drop-down lets one click choose a type
						// instead of two.
						dataGridView.BeginEdit(true);

						//A parameter values can be null, so we check it using casting.
						if ((dataGridView.EditingControl as ComboBox) != null)
						{
							((ComboBox)dataGridView.EditingControl).DroppedDown = true;
						}
					}
				}
			}
		}

		private void FieldsDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			this._resetCell = true;
		}

		private void BindData()
		{
			this._previewDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(OnDataBindingComplete_DataGridView);
			// Template heights are in 96-DPI units and are scaled to the control's DPI before rows
			// are created.
			this._previewDataGridView.RowTemplate.Height = CalculateHeightDpi(_previewDataGridView.RowTemplate.Height);

			bool columnModificationMode = GetColumnModificationMode();
			DataGridViewColumn[] columns = GetFieldsDataGridViewColumn();
			_fieldsDataGridView.Columns.AddRange(columns);
			// Adding rows needs both the grid flag and AllowNew on the binding source.
			_fieldsDataGridView.AllowUserToAddRows = columnModificationMode;
			_fieldsDataGridView.AllowUserToDeleteRows = columnModificationMode;
			_fieldsDataGridView.CellEnter += FieldsDataGridView_CellEnter;
			_fieldsDataGridView.CurrentCellDirtyStateChanged += FieldsDataGridView_CurrentCellDirtyStateChanged;
			_fieldsDataGridView.EditingControlShowing += FieldsDataGridView_EditingControlShowing;
			_fieldsDataGridView.CellParsing += FieldsDataGridView_CellParsing;
			_fieldsDataGridView.SelectionChanged += FieldsDataGridView_SelectionChanged;
			_fieldsDataGridView.CellEndEdit += FieldsDataGridView_CellEndEdit;
			_fieldsDataGridView.RowTemplate.Height = CalculateHeightDpi(_fieldsDataGridView.RowTemplate.Height);

			// Field rows are bound straight to the model's column list, so edits change the model.
			var bindingFields = new BindingSource(_viewModel.Columns, null)
			{
				AllowNew = columnModificationMode
			};
			_fieldsDataGridView.DataSource = bindingFields;
		}

		/// <summary>
		/// Cell value validation before adding to the model.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FieldsDataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			//a parameter values can be null, so we check it using casting in one if.
			if (!(sender is DataGridView dataGridView)
			|| dataGridView.CurrentCell.ColumnIndex == -1)
				return;

			// In fixed-width mode column 0 holds the name and column 1 the width; type cells are
			// not checked here.
			switch (dataGridView.CurrentCell.ColumnIndex)
			{
				case 0:
					ValidateNameColumn(sender, e);
					break;
				case 1:
					if (_viewModel.DataType == CsvDataType.FixedWidth)
						ValidateWidthColumn(sender, e);
					break;
			}
		}

		/// <summary>
		/// Name column value validation before adding to the model.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ValidateNameColumn(object sender, DataGridViewCellParsingEventArgs e)
		{
			try
			{
				// Null or whitespace names are rejected; the catch restores the shown value or
				// generates a name.
				if (e.Value == null || string.IsNullOrWhiteSpace(e.Value.ToString()))
					throw new Exception();
			}
			catch
			{
				_viewModel.ShowError(DataBindingWizardResources.CSVColumnNamingError,
						DataBindingWizardResources.CSVColumnDoNotMustEmpty);

				//A parameter values can be null, so we check it using casting in one if.
				if (sender is DataGridView dataGridView
				&& dataGridView.CurrentCell?.RowIndex != -1 && dataGridView.CurrentCell?.ColumnIndex != -1 && dataGridView.CurrentCell?.FormattedValue != null)
					e.Value = dataGridView.CurrentCell.FormattedValue.ToString();
				else
					e.Value = _viewModel.GenerateColumnName(_viewModel.Columns.Select(x => x?.Name));

				// Marks the value as parsed so the grid keeps the replacement value.
				e.ParsingApplied = true;
			}
		}

		/// <summary>
		/// Column width value validation before adding to the model.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ValidateWidthColumn(object sender, DataGridViewCellParsingEventArgs e)
		{
			try
			{
				// Values that are not numbers or that overflow Int32 throw here too, so all bad
				// input becomes width 1.
				if (Convert.ToInt32(e.Value) <= 0)
					throw new Exception();
			}
			catch
			{
				// The message is given the allowed range, 1 to Int32.MaxValue.
				var errorMessage = DataBindingWizardResources.CSVFixedColumnWidthOverflowError
					.Replace("%MIN_VALUE", 1.ToString()).Replace("%MAX_VALUE", Int32.MaxValue.ToString());

				_viewModel.ShowError(DataBindingWizardResources.CSVRangeError, errorMessage);
				e.Value = 1;
				e.ParsingApplied = true;
			}
		}

		private void FieldsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			//A parameter values can be null, so we check it using casting.
			if (!(sender is DataGridView dataGridView))
				return;

			// Commits a combo box choice at once instead of waiting for the cell to be left.
			CommitChanges(dataGridView);
		}

		private void CommitChanges(DataGridView dataGridView)
		{
			// Only combo box edits are committed early; text cells still commit when editing ends.
			if (dataGridView?.EditingControl is ComboBox && dataGridView.IsCurrentCellDirty)
			{
				dataGridView.EndEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void FieldsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			var isValidRowAndColumnIndex = e.RowIndex != -1 && e.ColumnIndex != -1;

			//A parameter values can be null, so we check it using casting.
			if (sender is DataGridView dataGridView)
			{
				// The cell is stored before the indexes are checked; SelectionChanged only uses it
				// when both indexes are non-negative.
				this._currentCell = dataGridView[e.ColumnIndex, e.RowIndex];

				if (dataGridView.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn && isValidRowAndColumnIndex)
				{
					this._resetCell = true;
				}
			}
		}

		/// <summary>
		/// Return value height with adjustment dpi.
		/// </summary>
		/// <param name="height"></param>
		/// <returns>Integer value of the height relative to the DPI of the form.</returns>
		private int CalculateHeightDpi(int height) =>
			(int)((height * DeviceDpi) / DEFAULT_DPI);

		/// <summary>
		/// For example, a 22-pixel row at 144 DPI becomes 22 * 144 / 96 = 33 pixels.
		/// </summary>
		private const double DEFAULT_DPI = 96;
	}
}
