/*
 * A wizard page lists assemblies in a two-column grid (name, version), lets the user pick one and
 * narrows the rows by a filter text box. The constructor fills the grid from the model, binds
 * filter and selection in both directions, preselects the model's current assembly and then gives
 * the filter box a gray placeholder that clears on focus and returns when the box is left empty.
 * The text box and the row filter adapter share the model's Filter, so typed text reaches the grid
 * through the model. Both grid adapters match on the first column only.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class AssemblySelectionView : PanelBase
    {
        /// <summary>
        /// Static, so every instance shares one height: 25 logical pixels scaled by the current
        /// horizontal DPI factor.
        /// </summary>
        internal static int rowHeight = DpiScaler.ScaleToCurrentDpiX(25);
        TableLayoutPanel _tableLayoutPanel;
        TextBox _filter;
        DataGridView _assembliesTable;
        DataGridViewTextBoxColumn _assemblyNameColumn;
        DataGridViewTextBoxColumn _assemblyVersionColumn;

        AssemblyReferenceModel _viewModel;

        public AssemblySelectionView(AssemblyReferenceModel viewModel, ControlFactory factory) : base(factory)
        {
            _viewModel = viewModel;

            InitializeComponent();

            // Rows are added before BindToModel so the adapters find rows to select and filter
            // when they apply the model's current values.
            var assemblies = _viewModel.Assemblies.ToArray();

            foreach (var assembly in assemblies)
            {
                _assembliesTable.Rows.Add(new object[] { assembly.AssemblyName, assembly.AssemblyVersion });
            }

            BindToModel();

            var assemblyName = _viewModel.AssemblyName;

            if (!string.IsNullOrEmpty(assemblyName))
            {
                // Linear search on the name column; the first row with an equal name wins.
                for (int i = 0; i < _assembliesTable.Rows.Count; i++)
                {
                    if (_assembliesTable.Rows[i].Cells[0].Value.ToString() == assemblyName.ToString())
                    {
                        _assembliesTable.Rows[i].Selected = true;
                        // The selection is kept, but CurrentCell is not set for a row the filter
                        // has hidden, because DataGridView rejects an invisible cell as current.
                        if (!_assembliesTable.Rows[i].Cells[0].Visible)
                            break;
                        _assembliesTable.CurrentCell = _assembliesTable.Rows[i].Cells[0];
                        break;
                    }
                }
            }

            // The placeholder is set after binding; TextBoxAdapterWithDefault drops text equal to
            // this label, so the model's Filter never becomes the label.
            _filter.Text = DataBindingWizardResources.FilterInputLabel;
            _filter.ForeColor = Color.Gray;
            _filter.GotFocus += (o, e) =>
            {
                _filter.ForeColor = Color.Black;
                // Only the exact placeholder is cleared, so text the user typed survives
                // refocusing.
                if (_filter.Text == DataBindingWizardResources.FilterInputLabel)
                {
                    _filter.Text = "";
                }
            };
            _filter.LostFocus += (o, e) =>
            {
                // Only an empty box gets the placeholder back. Clearing it earlier sent "" to the
                // model, and since every name starts with "", all rows were shown again.
                if (string.IsNullOrEmpty(_filter.Text))
                {
                    _filter.ForeColor = Color.Gray;
                    _filter.Text = DataBindingWizardResources.FilterInputLabel;
                }
            };
        }

        public void BindToModel()
        {
            ClearBindings();

            // Filter is bound twice: here to the text box and below to the grid's row filter,
            // which only reads it.
            _viewModel.TwoWayBind(_filter, m => m.Filter, (m, v) => m.Filter = v,
                new TextBoxAdapterWithDefault(_filter));
            AddBindings(
                _viewModel.TwoWayBind(
                    _assembliesTable, m => m.AssemblyName, (m, v) => m.AssemblyName = v,
                    new DataGridSelectionAdapter(_assembliesTable)),
                _viewModel.TwoWayBind(
                    _assembliesTable, m => m.Filter, (m, v) => m.Filter = v,
                    new DataGridRowFilterAdapter(_assembliesTable)));
        }


        void InitializeComponent()
        {
            this.SuspendLayout();

            _assembliesTable = new DataGridView();
            _assembliesTable.ReadOnly = true;
            _assembliesTable.AllowUserToAddRows = false;
            _assembliesTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _assembliesTable.MultiSelect = false;
            _assemblyNameColumn = new DataGridViewTextBoxColumn();
            _assemblyNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            _assemblyVersionColumn = new DataGridViewTextBoxColumn();
            _assemblyVersionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            ((ISupportInitialize)(_assembliesTable)).BeginInit();
            _assembliesTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _assembliesTable.Columns.AddRange(
                                   new DataGridViewColumn[] { _assemblyNameColumn, _assemblyVersionColumn });
            _assembliesTable.Dock = DockStyle.Fill;
            _assembliesTable.Location = new Point(0, 0);
            _assembliesTable.Name = "AssembliesView";
            _assembliesTable.RowTemplate.Height = rowHeight;

            _assemblyNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _assemblyNameColumn.HeaderText = DataBindingWizardResources.AssemblyColumnLabel;
            _assemblyNameColumn.Name = DataBindingWizardResources.AssemblyColumnLabel;

            _assemblyVersionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _assemblyVersionColumn.HeaderText = DataBindingWizardResources.AssemblyVersionColumnLabel;
            _assemblyVersionColumn.Name = DataBindingWizardResources.AssemblyVersionColumnLabel;


            ((ISupportInitialize)(_assembliesTable)).EndInit();

            _tableLayoutPanel = new TableLayoutPanel();

            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.ColumnCount = 1;
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.RowCount = 3;
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 10 });
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 10 });
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 80 });

            var label = ControlFactory.Header(DataBindingWizardResources.ChooseAssemblyWithDataSourceDefinition);
            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label.AutoSize = true;
            _tableLayoutPanel.Controls.Add(label, 0, 0);

            var filterLabel = ControlFactory.Label(DataBindingWizardResources.FilterLabel);
            filterLabel.Dock = DockStyle.Left;
            filterLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            filterLabel.Margin = new Padding(0, 0, 3, 0);
            filterLabel.Padding = new Padding(0, filterLabel.Padding.Top, filterLabel.Padding.Right, filterLabel.Padding.Bottom);
            filterLabel.AutoSize = true;
            _filter = ControlFactory.TextBox(textBox =>
            {
                textBox.Dock = DockStyle.Fill;
                textBox.WordWrap = true;
            }, subscribeToTextChange: true);
            var filterWithLabel = new System.Windows.Forms.Panel();
            filterWithLabel.Dock = DockStyle.Fill;
            filterWithLabel.Controls.Add(_filter);
            filterWithLabel.Controls.Add(filterLabel);
            filterWithLabel.Margin = new Padding(0);
            _tableLayoutPanel.Controls.Add(filterWithLabel, 0, 1);

            _tableLayoutPanel.Controls.Add(_assembliesTable, 0, 2);

            this.Controls.Add(_tableLayoutPanel);

            this.ResumeLayout(true);
        }
    }

    internal class DataGridSelectionAdapter : ControlAdapter<String>
    {
        private readonly DataGridView _grid;

        public DataGridSelectionAdapter(DataGridView grid)
        {
            if (grid == null) throw new ArgumentNullException("grid");
            _grid = grid;
            _grid.SelectionChanged += SelectedValueChanged;
        }

        void SelectedValueChanged(object sender, EventArgs e)
        {
            if (_grid.SelectedCells.Count > 0)
            {
                // A null cell value is reported as null rather than throwing.
                OnContentChanged(_grid.SelectedCells[0].Value?.ToString());
            }

        }

        protected override void SetValueImpl(String value)
        {
            // A null model value leaves the current selection untouched.
            if (value == null)
                return;
            // The search is skipped when the first selected cell already holds the value, so the
            // grid is not reselected and SelectionChanged is not raised again for the same name.
            if (_grid.SelectedCells.Count == 0 || value != _grid.SelectedCells?[0].Value.ToString())
            {
                for (int i = 0; i < _grid.Rows.Count; i++)
                {
                    if (_grid.Rows[i].Cells[0].Value.ToString() == value.ToString())
                    {
                        _grid.Rows[i].Selected = true;
                        _grid.CurrentCell = _grid.Rows[i].Cells[0];
                        break;
                    }
                }
            }
        }

        public override void Dispose()
        {
            _grid.SelectionChanged -= SelectedValueChanged;
        }
    }

    /// <summary>
    /// Applies the model's filter to the grid but never reports changes back, so Dispose has no
    /// subscriptions to undo.
    /// </summary>
    internal class DataGridRowFilterAdapter : ControlAdapter<String>
    {
        private readonly DataGridView _grid;

        public DataGridRowFilterAdapter(DataGridView grid)
        {
            if (grid == null) throw new ArgumentNullException("grid");
            _grid = grid;
        }

        public override void Dispose()
        {
        }

        protected override void SetValueImpl(String value)
        {
            if (value == null)
                return;
            for (int i = 0; i < _grid.Rows.Count; i++)
            {
                // Prefix match ignoring case: the filter "sys" shows "System.Data" and hides
                // "mscorlib".
                if (_grid.Rows[i].Cells[0].Value.ToString().StartsWith(value, StringComparison.OrdinalIgnoreCase))
                    _grid.Rows[i].Visible = true;
                else
                    _grid.Rows[i].Visible = false;
            }
        }
    }
}
