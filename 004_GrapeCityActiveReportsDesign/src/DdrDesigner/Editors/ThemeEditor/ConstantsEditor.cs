/*
 * Edits a set of theme constants in a grid. SetDataGridValues turns a dictionary of ThemeConstant
 * into editable Constant rows, and StoreDataGridValues rebuilds that dictionary from the rows,
 * dropping unnamed, duplicate or invalid entries. While the user edits, cell validation puts error
 * text on the name and value cells but does not block the edit. Added or removed rows and finished
 * cell edits set IsDirty, and a binding reset clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed class ConstantsEditor : UserControl
	{
        internal sealed class Constant
        {
            public Constant()
            {
                
            }

            public Constant(ThemeConstant constant)
            {
                Name = constant.Key;
                Value = (string) constant.Value;
                Description = constant.Description;
            }
            public string Name { get; set; }
            public string Value { get; set; }
            public string Description { get; set; }              
        }

	    /// <summary>
	    /// Filled lazily by the ExpressionEvaluator getter.
	    /// </summary>
	    IExpressionEvaluatorService _expressionEvaluator;
	    readonly IServiceProvider _serviceProvider;
	    private const string NameColumn = "Name";
	    private const string ValueColumn = "Value";
	    private const string DescriptionColumn = "Description";

	    private IContainer components;
	    private DataGridView dataGridView;

		public ConstantsEditor(IServiceProvider serviceProvider)
		{
		    _serviceProvider = serviceProvider;
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            dataGridView.EditingControlShowing += DataGridViewOnEditingControlShowing;
            dataGridView.CellValidating += DataGridViewOnCellValidating;

            dataGridView.AutoGenerateColumns = true;
            dataGridView.ColumnAdded += DataGridViewOnColumnAdded;
            dataGridView.DataBindingComplete += DataGridViewOnDataBindingComplete;
		}

	    /// <summary>
	    /// If the provider is null or lacks the service, this stays null and the lookup is tried
	    /// again on the next access. Callers treat null as "skip the evaluator check".
	    /// </summary>
	    IExpressionEvaluatorService ExpressionEvaluator
	    {
	        get
	        {
                if (_expressionEvaluator == null)
	            {
	                if(_serviceProvider != null)
	                    _expressionEvaluator = (IExpressionEvaluatorService)_serviceProvider.GetService(typeof(IExpressionEvaluatorService));
	            }

	            return _expressionEvaluator;
	        }
	    }
	    /// <summary>
	    /// Text that fails to parse counts as not constant.
	    /// </summary>
	    static bool IsConstantExpression(string value)
	    {
	        ExpressionInfo ei;
	        try
	        {
	            ei = ExpressionInfo.FromString(value);
	        }
	        catch
	        {
	            return false;
	        }

	        return ei.IsConstant;
	    }
	    /// <summary>
	    /// With no evaluator, the check is parsing only. Any exception from parsing or evaluation
	    /// gives false.
	    /// </summary>
	    bool IsValidExpression(string value)
	    {
	        try
	        {
	            var ei = ExpressionInfo.FromString(value);
	            return ExpressionEvaluator == null || ExpressionEvaluator.IsValid(ei);
	        }
	        catch
	        {
	            return false;
	        }
	    }
        /// <summary>
        /// Collects the names of every other committed row, skipping null names. List.Contains
        /// compares with case, so "Color" and "color" are both accepted.
        /// </summary>
        bool IsUniqueName(string name, int rowIndex)
	    {
            var allKeys = dataGridView.Rows.Cast<DataGridViewRow>().Where(row => row.Index != rowIndex && !row.IsNewRow && row.Cells[NameColumn].Value != null)
                                          .Select(row => row.Cells[NameColumn].Value.ToString()).ToList();

            return !allKeys.Contains(name);
	    }
        /// <summary>
        /// Matches when the string ends in one or more letters, digits or underscores. A new Regex
        /// is built on each call.
        /// </summary>
        static bool IsValidIdentifier(string name)
	    {
	        var r = new Regex(@"\w+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	        return r.IsMatch(name);
	    }
        /// <summary>
        /// Used by StoreDataGridValues. The key must pass IsValidIdentifier, and the value must
        /// pass the evaluator (when one exists) and be constant.
        /// </summary>
        bool IsValidRecord(ThemeConstant themeConstant)
        {
            if(!IsValidIdentifier(themeConstant.Key))
                return false;

            return (ExpressionEvaluator == null || ExpressionEvaluator.IsValid(themeConstant.Value)) && themeConstant.Value.IsConstant;
        }

        /// <summary>
        /// Set by row adds, row removals and cell end-edits. Cleared by ResetIsDirtyState or by a
        /// binding reset.
        /// </summary>
        public bool IsDirty { get; private set; }

        public void ResetIsDirtyState()
        {
            IsDirty = false;
        }

        public void SetDataGridValues(Dictionary<string, ThemeConstant> dictionary)
        {
            dataGridView.DataSource = null;
            // The grid edits Constant copies, not the dictionary, so nothing reaches the
            // dictionary until StoreDataGridValues runs.
            dataGridView.DataSource = new BindingSource(dictionary.Select(pair => new Constant(pair.Value)).ToList(), string.Empty);
            // Makes the last generated column fill the remaining width. Last() throws if no
            // columns were generated.
            dataGridView.Columns.Cast<DataGridViewColumn>().Last().AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        public void StoreDataGridValues(Dictionary<string, ThemeConstant> dictionary)
	    {
            // Leaves the dictionary untouched when the grid was not bound by SetDataGridValues.
            if(!(dataGridView.DataSource is BindingSource bindingSource))
                return;

            if(!(bindingSource.DataSource is IEnumerable<Constant> sourceModels))
                return;

            // Clearing happens only after both type checks pass. The loop keeps the first row for
            // each name, so rows "A" and "A" keep only the first, and rows that fail IsValidRecord
            // are dropped.
            dictionary.Clear();

            var source = sourceModels.Where(c => !string.IsNullOrEmpty(c.Name))
                                                .Select(c => new ThemeConstant(c.Name, c.Value, c.Description));
	        foreach (var record in source)
	        {
	            if(!dictionary.ContainsKey(record.Key) && IsValidRecord(record))
	                dictionary.Add(record.Key, record);
	        }
	    }

        /// <summary>
        /// Replacing the DataSource raises a Reset, which marks the freshly loaded data as clean.
        /// </summary>
        void DataGridViewOnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
	    {
	        if(e.ListChangedType == ListChangedType.Reset)
	            ResetIsDirtyState();
	    }

	    static void DataGridViewOnColumnAdded(object sender, DataGridViewColumnEventArgs e)
	    {
	        if (e.Column.HeaderText == NameColumn)
	            e.Column.HeaderText = Resources.ThemeEditorResources.ConstantsEditor_Name;
	        if (e.Column.HeaderText == ValueColumn)
	            e.Column.HeaderText = Resources.ThemeEditorResources.ConstantsEditor_Value;
	        if (e.Column.HeaderText == DescriptionColumn)
	            e.Column.HeaderText = Resources.ThemeEditorResources.ConstantsEditor_Description;
	    }

        /// <summary>
        /// The editing control can be reused across cells, so the handler is removed before it is
        /// added, which keeps it from stacking.
        /// </summary>
        void DataGridViewOnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.PreviewKeyDown -= OnPreviewKeyDown;
            e.Control.PreviewKeyDown += OnPreviewKeyDown;
        }
        /// <summary>
        /// Escape discards the pending value and then leaves edit mode.
        /// </summary>
        void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                dataGridView.CancelEdit();
                dataGridView.EndEdit();
            }
        }

        internal bool PerformIsValidIdentifier(string name)
        {
            return IsValidIdentifier(name);
        }

        internal DataGridView DataGridView => dataGridView;

	    /// <summary>
	    /// Only sets ErrorText and never cancels, so invalid text still commits and is filtered out
	    /// later by StoreDataGridValues. It does nothing unless a cell is being edited.
	    /// </summary>
	    void DataGridViewOnCellValidating(object sender, DataGridViewCellValidatingEventArgs args)
	    {
            if (!dataGridView.IsCurrentCellInEditMode) return;
            var columnName = dataGridView.Columns[args.ColumnIndex].Name;
	        var value = args.FormattedValue.ToString();
	        switch (columnName)
	        {
                case NameColumn:
                    if (!IsValidIdentifier(value))
                    {
                        dataGridView.CurrentCell.ErrorText = Resources.ThemeEditorResources.NotValidName;
                        break;
                    }
                    if (!IsUniqueName(value, args.RowIndex))
                        dataGridView.CurrentCell.ErrorText = Resources.ThemeEditorResources.NotUniqueName;
                    else dataGridView.CurrentCell.ErrorText = string.Empty;
                    break;
                case ValueColumn:
                    if (!IsValidExpression(value))
                    {
                        dataGridView.CurrentCell.ErrorText = Resources.ThemeEditorResources.NotValidExpressionValue;
                        break;
                    }
                    if (!IsConstantExpression(value))
                        dataGridView.CurrentCell.ErrorText = Resources.ThemeEditorResources.NotConstantExpressionValue;
                    else dataGridView.CurrentCell.ErrorText = string.Empty;
                    break;
	        }

            // If the user edits the value or description of a row whose name is still empty, for
            // example typing a value into the new row first, the name cell is flagged.
            var cell = dataGridView.Rows[args.RowIndex].Cells[NameColumn];
            if (columnName != NameColumn && (cell.Value == null || string.IsNullOrEmpty(cell.Value.ToString()))) // if we editing not name column and name cell is empty show error
                cell.ErrorText = Resources.ThemeEditorResources.NotValidName;
	    }

	    void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
	    {
	        IsDirty = true;
	    }

	    void OnRowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
	    {
	        IsDirty = true;
	    }

	    void OnRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
	    {
	        IsDirty = true;
	    }

	    void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
	    {
	        throw e.Exception;
	    }

	    protected override void Dispose(bool disposing)
	    {
	        if (disposing && components != null)
	            components.Dispose();
	        base.Dispose(disposing);
	    }

	    private void InitializeComponent()
	    {
	        dataGridView = new DataGridView();
	        ((ISupportInitialize)dataGridView).BeginInit();
	        SuspendLayout();
	        dataGridView.AllowUserToResizeRows = false;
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
	        AutoScaleDimensions = new SizeF(96f, 96f);
	        AutoScaleMode = AutoScaleMode.Dpi;
	        Controls.Add(dataGridView);
	        Name = "ConstantsEditor";
	        Size = new Size(622, 495);
	        ((ISupportInitialize)dataGridView).EndInit();
	        ResumeLayout(false);
	    }
    }
}
