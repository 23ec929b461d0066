/*
 * A WinForms control that edits a theme's named constants in a grid. SetDataGridValues copies each
 * ThemeConstant into a mutable Constant row bound through a BindingSource; the grid generates
 * Name, Value and Description columns from those properties, swaps their headers for localized
 * text and sizes them once binding completes. Cell validation flags bad names and bad or
 * non-constant values with error text but never cancels the edit. StoreDataGridValues later
 * rebuilds the caller's dictionary from the rows, dropping unnamed, repeated and invalid ones.
 * IsDirty is raised by edits and row additions or removals, and cleared after each reset binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Themes;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed class ConstantsEditor : UserControl
	{
		private const string NameColumn = "Name";
		private const string ValueColumn = "Value";
		private const string DescriptionColumn = "Description";

		private IExpressionEvaluatorService _expressionEvaluator;

		private readonly IServiceProvider _serviceProvider;

		private IContainer components;
		private DataGridView dataGridView;

		public ConstantsEditor(IServiceProvider p)
		{
			_serviceProvider = p;

			InitializeComponent();

			dataGridView.EditingControlShowing += DataGridViewOnEditingControlShowing;
			dataGridView.CellValidating += DataGridViewOnCellValidating;
			dataGridView.AutoGenerateColumns = true;
			dataGridView.ColumnAdded += DataGridViewOnColumnAdded;
			dataGridView.DataBindingComplete += DataGridViewOnDataBindingComplete;
		}

		/// <summary>
		/// Fetched on first use and kept. While no provider or service is available it stays null,
		/// and every validity check that uses it then accepts any expression that parses.
		/// </summary>
		private IExpressionEvaluatorService ExpressionEvaluator
		{
			get
			{
				if (_expressionEvaluator == null)
				{
					if (_serviceProvider != null)
					{
						_expressionEvaluator = (IExpressionEvaluatorService)_serviceProvider.GetService(typeof(IExpressionEvaluatorService));
					}
				}

				return _expressionEvaluator;
			}
		}

		/// <summary>
		/// A parse failure counts as non-constant. In cell validation IsValidExpression runs first,
		/// so that case reports the invalid-expression message instead.
		/// </summary>
		private static bool IsConstantExpression(string exp)
		{
			try
			{
				return ExpressionInfo.FromString(exp).IsConstant;
			}
			catch
			{
				return false; // if has invalid expression
			}
		}

		private bool IsValidExpression(string exp)
		{
			try
			{
				var ei = ExpressionInfo.FromString(exp);
				return ExpressionEvaluator != null ? ExpressionEvaluator.IsValid(ei) : true;
			}
			catch
			{
				return false; // if has invalid expression
			}
		}
		/// <summary>
		/// Compares against the names in every other committed row, skipping the edited row and the
		/// new row. List.Contains compares strings exactly, so "a" and "A" are distinct. With rows
		/// "A" and "B", renaming row 1 to "A" fails, but renaming row 0 to "A" passes.
		/// </summary>
		private bool IsUniqueName(string name, int rowIndex)
		{
			return !dataGridView.Rows.Cast<DataGridViewRow>().Where(by => by.Index != rowIndex && !by.IsNewRow && (by.Cells[NameColumn].Value != null)).Select(cb => cb.Cells[NameColumn].Value.ToString())
				.ToList().Contains(name);
		}

		private static bool IsValidIdentifier(string name)
		{
			// The name is accepted when the pattern finds word characters at the end of the text,
			// so empty text fails.
			var rgx = new Regex("\\w+$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return rgx.IsMatch(name);
		}

		/// <summary>
		/// Repeats the cell checks on a stored record. Uniqueness is left to StoreDataGridValues,
		/// which keeps the first record of each name.
		/// </summary>
		private bool IsValidRecord(ThemeConstant constant)
		{
			return IsValidIdentifier(constant.Key) && (ExpressionEvaluator != null ? ExpressionEvaluator.IsValid(constant.Value) : true) && constant.Value.IsConstant;
		}

		/// <summary>
		/// Set by the grid handlers wired in InitializeComponent. The owner clears it through
		/// ResetIsDirtyState.
		/// </summary>
		public bool IsDirty { get; private set; }

		public void ResetIsDirtyState()
		{
			IsDirty = false;
		}

		public void SetDataGridValues(Dictionary<string, ThemeConstant> constants)
		{
			// Dropping the old source first makes the new BindingSource a fresh binding, which
			// ends in a Reset and so reaches DataGridViewOnDataBindingComplete.
			dataGridView.DataSource = null;
			// The list handed to the BindingSource is the one StoreDataGridValues reads back, so
			// grid edits land directly in these Constant objects.
			// The columns are sized once all the generated columns are bound (DataGridViewOnDataBindingComplete): Mono's grid
			// sizes every column as each one is added, over rows that do not hold its cell yet (ArgumentOutOfRangeException).
			dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
			// The caller's ThemeConstant objects are never changed by grid edits; only
			// StoreDataGridValues writes back.
			dataGridView.DataSource = new BindingSource(constants.Select(by => new Constant(by.Value)).ToList(), string.Empty);
		}

		public void StoreDataGridValues(Dictionary<string, ThemeConstant> dict)
		{
			// If nothing is bound, dict is returned untouched rather than cleared.
			var bindingSource = dataGridView.DataSource as BindingSource;
			if (bindingSource == null)
			{
				return;
			}

			var constants = bindingSource.DataSource as IEnumerable<Constant>;
			if (constants == null)
			{
				return;
			}

			// Clearing first means rows that fail validation are removed from the theme, not kept
			// at their old values.
			dict.Clear();
			foreach (var constant in constants.Where(ce => !string.IsNullOrEmpty(ce.Name)).Select(cg => new ThemeConstant(cg.Name, cg.Value, cg.Description)))
			{
				// With two rows named "C" holding 1 and 2, only the first row's value 1 is stored.
				if (!dict.ContainsKey(constant.Key))
				{
					if (IsValidRecord(constant))
						dict.Add(constant.Key, constant);
				}
			}
		}

		private void DataGridViewOnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.Reset)
			{
				// After each binding (Mono's grid binds again when its handle is made) the columns fit their cells, and
				// the last one, Description in Constant's property order, stretches to fill the remaining width.
				foreach (DataGridViewColumn column in dataGridView.Columns)
					column.AutoSizeMode = column.Index < dataGridView.Columns.Count - 1 ? DataGridViewAutoSizeColumnMode.AllCells : DataGridViewAutoSizeColumnMode.Fill;
				// Binding adds rows and so raises RowsAdded, which sets IsDirty; a reset is not a
				// user change, so the flag is cleared here.
				ResetIsDirtyState();
			}
		}


		/// <summary>
		/// Only the header text changes. Column.Name keeps the property name, which the Cells
		/// lookups and the switch in DataGridViewOnCellValidating rely on.
		/// </summary>
		private static void DataGridViewOnColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			if (e.Column.HeaderText == NameColumn)
			{
				e.Column.HeaderText = ThemeEditorResources.ConstantsEditor_Name;
			}

			if (e.Column.HeaderText == ValueColumn)
			{
				e.Column.HeaderText = ThemeEditorResources.ConstantsEditor_Value;
			}

			if (e.Column.HeaderText == DescriptionColumn)
			{
				e.Column.HeaderText = ThemeEditorResources.ConstantsEditor_Description;
			}
		}

		private void DataGridViewOnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// The grid reuses its editing controls, so removing the handler first keeps it from
			// being attached more than once.
			e.Control.PreviewKeyDown -= OnPreviewKeyDown;
			e.Control.PreviewKeyDown += OnPreviewKeyDown;
		}

		private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Discards the typed text, then leaves edit mode, so the cell keeps its committed
				// value.
				dataGridView.CancelEdit();
				dataGridView.EndEdit();
			}
		}

		internal bool PerformIsValidIdentifier(string name)
		{
			return IsValidIdentifier(name);
		}

		internal DataGridView DataGridView => dataGridView;

		private void DataGridViewOnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Cells that are only passed through, without being edited, are not checked.
			if (!dataGridView.IsCurrentCellInEditMode)
			{
				return;
			}

			string header = dataGridView.Columns[e.ColumnIndex].Name;
			// FormattedValue is the proposed text, not yet committed to the Constant.
			string columnValue = e.FormattedValue.ToString();

			switch (header)
			{
				case NameColumn:
					if (!IsValidIdentifier(columnValue))
					{
						dataGridView.CurrentCell.ErrorText = ThemeEditorResources.NotValidName;
					}
					else if (!IsUniqueName(columnValue, e.RowIndex))
					{
						dataGridView.CurrentCell.ErrorText = ThemeEditorResources.NotUniqueName;
					}
					else
					{
						dataGridView.CurrentCell.ErrorText = string.Empty;
					}

					break;
				case ValueColumn:
					if (!IsValidExpression(columnValue))
					{
						dataGridView.CurrentCell.ErrorText = ThemeEditorResources.NotValidExpressionValue;
					}
					else if (!IsConstantExpression(columnValue))
					{
						dataGridView.CurrentCell.ErrorText = ThemeEditorResources.NotConstantExpressionValue;
					}
					else
					{
						dataGridView.CurrentCell.ErrorText = string.Empty;
					}
					break;
			}

			// Editing Value or Description on a row with no name marks the name cell, since
			// StoreDataGridValues drops unnamed rows.
			var nameCell = dataGridView.Rows[e.RowIndex].Cells[NameColumn];
			if (header != NameColumn && (nameCell.Value == null || string.IsNullOrEmpty(nameCell.Value.ToString())))
			{
				nameCell.ErrorText = ThemeEditorResources.NotValidName;
			}
		}

		private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			IsDirty = true;
		}

		private void OnRowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			IsDirty = true;
		}

		private void OnRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			IsDirty = true;
		}

		private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Data errors are rethrown to the caller rather than handled by the grid.
			throw e.Exception;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			dataGridView = new ConstantsGrid();
			((ISupportInitialize)dataGridView).BeginInit();
			SuspendLayout();
			dataGridView.AllowUserToResizeRows = false;
			dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			dataGridView.BackgroundColor = SystemColors.Window;
			dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView.Location = new Point(3, 42);
			dataGridView.MultiSelect = false;
			dataGridView.Name = "dataGridView";
			dataGridView.RowTemplate.Height = 24;
			dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridView.Size = new Size(600, 397);
			dataGridView.TabIndex = 0;
			dataGridView.CellEndEdit += OnCellEndEdit;
			dataGridView.DataError += OnDataError;
			dataGridView.RowsAdded += OnRowsAdded;
			dataGridView.RowsRemoved += OnRowsRemoved;
			AutoScaleDimensions = new SizeF(7F, 15F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(dataGridView);
			Name = "ConstantsEditor";
			Size = new Size(622, 495);
			((ISupportInitialize)dataGridView).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Mono's grid, entering its new row, sets the list's position to the new row's index: the list holds it at its last
		/// item and the grid moves there first, and then adds no row for the constant. From the last row the grid adds the
		/// constant's row above the new row, so the new row is entered from there, whatever row one comes from.
		/// </summary>
		private sealed class ConstantsGrid : DataGridView
		{
			protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
			{
				// When moving from above the last data row into the new row, the grid first steps
				// to the row just before it and stops if that step is refused. From row 0 of rows
				// 0 to 3 with the new row at 4, it moves to 3 and then to 4.
				if (rowIndex == NewRowIndex && CurrentCellAddress.Y < rowIndex - 1 && !base.SetCurrentCellAddressCore(columnIndex, rowIndex - 1, setAnchorCellAddress, validateCurrentCell, false))
					return false;
				return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
			}
		}

		/// <summary>
		/// Bound row type. The parameterless constructor lets the BindingSource create rows for the
		/// new row, and the property order sets the column order.
		/// </summary>
		internal sealed class Constant
		{
			public Constant() { }
			public Constant(ThemeConstant constant)
			{
				Name = constant.Key;
				Value = (string)constant.Value;
				Description = constant.Description;
			}

			public string Name { get; set; }
			public string Value { get; set; }
			public string Description { get; set; }
		}
	}
}
