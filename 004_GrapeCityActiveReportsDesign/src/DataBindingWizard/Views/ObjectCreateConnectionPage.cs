/*
 * Builds the wizard page for picking the assembly that holds the data source definition. It shows
 * a filter text box over a read-only, single-row grid of assembly names and versions filled from
 * the view model. Grid selection binds two ways to AssemblyName, and filter text to Filter.
 * DataGridViewSelectedItemAdapter maps the selected row's first cell to the name and back.
 * DataGridViewFilterAdapter hides rows whose name does not start with the filter. The filter box
 * shows a grey label while empty and unfocused.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class ObjectCreateConnectionPage : DataWizardPanel
    {
        private TableLayoutPanel _tableLayoutPanel;
        private TextBox _filter;
        private DataGridView _assembliesTable;
        private DataGridViewTextBoxColumn _assemblyNameColumn;
        private DataGridViewTextBoxColumn _assemblyVersionColumn;
        private ObjectCreateConnectionViewModel _viewModel;

        /// <summary>
        /// Computed once for the type: 25 pixels passed through Scaling for the current DPI.
        /// </summary>
        internal static int rowHeight = Scaling.Scale(25);

        public ObjectCreateConnectionPage(ObjectCreateConnectionViewModel viewModel, DataWizardUiFactory ui)
            : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            // Rows are added before binding, so both adapters operate on a filled grid.
            foreach (var asm in _viewModel.Assemblies.ToArray())
            {
                _assembliesTable.Rows.Add(asm.AssemblyName, asm.AssemblyVersion);
            }
            BindToModel();

            // Preselects the first row whose name equals the stored AssemblyName. If that row's
            // cell is not visible, for example when filtered out, the row is only marked selected,
            // because DataGridView rejects an invisible cell as CurrentCell.
            var assemblyName = _viewModel.AssemblyName;
            if (!string.IsNullOrEmpty(assemblyName))
            {
                for (var i = 0; i < _assembliesTable.Rows.Count; i++)
                {
                    if (_assembliesTable.Rows[i].Cells[0].Value.ToString() == assemblyName.ToString())
                    {
                        _assembliesTable.Rows[i].Selected = true;
                        if (!_assembliesTable.Rows[i].Cells[0].Visible) break;
                        _assembliesTable.CurrentCell = _assembliesTable.Rows[i].Cells[0];
                        break;
                    }
                }
            }

            // The placeholder label is set in grey. Focus clears the text only while it still
            // equals the label, so typed text survives. Leaving an empty box restores the label.
            _filter.Text = DataBindingWizardResources.FilterInputLabel;
            _filter.ForeColor = Color.Gray;

            _filter.GotFocus += (x, y) =>
            {
                _filter.ForeColor = Color.Black;
                if (_filter.Text == DataBindingWizardResources.FilterInputLabel)
                    _filter.Text = "";
            };

            _filter.LostFocus += (x, y) =>
            {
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

            _viewModel.TwoWayBind(_filter, m => m.Filter, (t, v) =>
            {
                t.Filter = v;
            }, new TextBoxAdapterWithDefault(_filter, true));
            // The grid bindings are kept for ClearBindings. The first links the selected row to
            // AssemblyName, and the second turns Filter into row visibility.
            AddBindings(
                _assembliesTable.TwoWayBind(_viewModel, m => m.AssemblyName, (m, i) => m.AssemblyName = i, new DataGridViewSelectedItemAdapter(_assembliesTable)),
                _assembliesTable.TwoWayBind(_viewModel, m => m.Filter, (m, i) => m.Filter = i, new DataGridViewFilterAdapter(_assembliesTable))
                );
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            _assembliesTable = new DataGridView();
            _assembliesTable.ReadOnly = true;
            _assembliesTable.AllowUserToAddRows = false;
            _assembliesTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _assembliesTable.MultiSelect = false;
            _assemblyNameColumn = new DataGridViewTextBoxColumn();
            _assemblyNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            _assemblyVersionColumn = new DataGridViewTextBoxColumn();
            _assemblyVersionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            ((System.ComponentModel.ISupportInitialize)(_assembliesTable)).BeginInit();
            _assembliesTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _assembliesTable.Columns.AddRange(new DataGridViewColumn[] { _assemblyNameColumn, _assemblyVersionColumn });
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
            ((System.ComponentModel.ISupportInitialize)(_assembliesTable)).EndInit();

            _tableLayoutPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1
            };
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.RowCount = 3;
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 10f });
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 10f });
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 80f });
            var header = DataWizardUiFactory.Header(DataBindingWizardResources.ChooseAssemblyWithDataSourceDefinition);
            header.Dock = DockStyle.Fill;
            header.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            header.AutoSize = true;
            _tableLayoutPanel.Controls.Add(header, 0, 0);

            var filterLbl = DataWizardUiFactory.Label(DataBindingWizardResources.FilterLabel);
            filterLbl.Dock = DockStyle.Left;
            filterLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            filterLbl.Margin = new Padding(0, 0, 3, 0);
            filterLbl.Padding = new Padding(0, filterLbl.Padding.Top, filterLbl.Padding.Right, filterLbl.Padding.Bottom);
            filterLbl.AutoSize = true;
            _filter = DataWizardUiFactory.TextBox(t => {
                t.Dock = DockStyle.Fill;
                t.WordWrap = true;
            }, true);

            var txtBox = new Panel();
            txtBox.Dock = DockStyle.Fill;
            txtBox.Controls.Add(_filter);
            txtBox.Controls.Add(filterLbl);
            txtBox.Margin = new Padding(0);

            _tableLayoutPanel.Controls.Add(txtBox, 0, 1);

            _tableLayoutPanel.Controls.Add(_assembliesTable, 0, 2);
            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }
    }

    internal class DataGridViewSelectedItemAdapter : ControlAdapter<string>
    {
        private readonly DataGridView _grid;
        public DataGridViewSelectedItemAdapter(DataGridView grid)
        {
            if (grid == null) throw new System.ArgumentNullException("grid");
            _grid = grid;
            _grid.SelectionChanged += SelectedValueChanged;
        }

        private void SelectedValueChanged(object sender, System.EventArgs e)
        {
            // With no selection nothing is reported, so the model keeps its previous name. A null
            // cell value is sent as null.
            if (_grid.SelectedCells.Count > 0)
                OnContentChanged(_grid.SelectedCells[0].OwningRow.Cells[0].Value?.ToString());
        }

        protected override void SetValueImpl(string value)
        {
            // Null is ignored. If the selected row already shows this name, nothing changes, which
            // avoids raising SelectionChanged again.
            if (value == null) return;
            if (_grid.SelectedCells.Count == 0 || value != _grid.SelectedCells[0].OwningRow.Cells[0].Value?.ToString())
            {
                for (int i = 0; i < _grid.Rows.Count; i++) 
                {
                    // Only the first matching row becomes selected and current. With no match, the
                    // selection is left as it was.
                    if (_grid.Rows[i].Cells[0].Value?.ToString() == value.ToString())
                    {
                        _grid.Rows[i].Selected = true;
                        _grid.CurrentCell = _grid.Rows[i].Cells[0];
                        return;
                    }
                }
            }
        }

        public override void Dispose()
        {
            _grid.SelectionChanged -= SelectedValueChanged;
        }
    }

    internal class DataGridViewFilterAdapter : ControlAdapter<string>
    {
        private readonly DataGridView _grid;
        public DataGridViewFilterAdapter(DataGridView grid)
        {
            if (grid == null) throw new System.ArgumentNullException("grid");
            _grid = grid;
        }

        /// <summary>
        /// There is nothing to release, since the constructor subscribes to no events.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Uses a case-insensitive prefix match on column 0. For example, "sys" keeps "System.Data"
        /// visible and hides "mscorlib". An empty filter shows every row, and a null filter changes
        /// nothing.
        /// </summary>
        protected override void SetValueImpl(string value)
        {
            if (value == null) return;
            for (int i = 0; i < _grid.Rows.Count; i++)
            {
                if (_grid.Rows[i].Cells[0].Value.ToString().StartsWith(value, System.StringComparison.OrdinalIgnoreCase))
                {
                    _grid.Rows[i].Visible = true;
                }
                else
                {
                    _grid.Rows[i].Visible = false;
                }
            }
        }
    }
}
