/*
 * Builds the wizard page that lists assemblies by name and version in a grid, with a filter text
 * box above it. The grid is filled from the view model before the adapters are bound, so they have
 * rows to act on. The model's current assembly is then preselected. Focus handlers swap a grey
 * placeholder in and out of the filter, and TextBoxAdapterWithDefault drops text equal to that
 * placeholder, so it never reaches the model as a filter.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class AssemblySelectionPage : BindableControl
    {
        private readonly AssemblySelectionModel _viewModel;

        /// <summary>
        /// This is a row height of 25 scaled for the current DPI. It is computed once and used as
        /// the grid's row template height.
        /// </summary>
        internal static int rowHeight = DpiScaling.Scale(25);

        public AssemblySelectionPage(AssemblySelectionModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();

            // Each row holds the assembly name in column 0 and the version in column 1. The
            // adapters and the preselection below read only column 0.
            foreach (var asseblyInfo in _viewModel.Assemblies.ToArray())
            {
                _assembliesTable.Rows.Add(new Object[] { asseblyInfo.AssemblyName, asseblyInfo.AssemblyVersion });
            }

            BindToModel();

            var assemblyName = _viewModel.AssemblyName;
            if (!string.IsNullOrEmpty(assemblyName))
            {
                for (int i = 0; i < _assembliesTable.Rows.Count; ++i)
                {
                    if (_assembliesTable.Rows[i].Cells[0].Value.ToString() == assemblyName.ToString())
                    {
                        _assembliesTable.Rows[i].Selected = true;
                        // Setting CurrentCell to a hidden cell throws. So the current cell moves
                        // only when the name cell is visible, while the row is selected either
                        // way.
                        if (_assembliesTable.Rows[i].Cells[0].Visible)
                            _assembliesTable.CurrentCell = _assembliesTable.Rows[i].Cells[0];
                        break;
                    }
                }
            }

            _filter.Text = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.FilterInputLabel;
            _filter.ForeColor = Color.Gray;

            // On focus the text turns black and the placeholder is cleared, so typing starts from
            // an empty box.
            _filter.GotFocus += (x, y) =>
            {
                _filter.ForeColor = Color.Black;
                if (_filter.Text == GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.FilterInputLabel)
                {
                    _filter.Text = "";
                }
            };

            _filter.LostFocus += (x, y) =>
            {
                // When focus leaves an empty box, the grey placeholder returns. The TextChanged
                // this raises is ignored by the adapter, because the text equals the placeholder.
                if (string.IsNullOrEmpty(_filter.Text))
                {
                    _filter.ForeColor = Color.Gray;
                    _filter.Text = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.FilterInputLabel;
                }
            };
        }

        public void BindToModel()
        {
            ClearBindings();
            // Filter text flows into the model's Filter, and the grid is bound twice. Selection is
            // bound to AssemblyName. Filter is bound to row visibility, so typing "Sys" hides rows
            // whose name does not start with "Sys", ignoring case.
            _viewModel.TwoWayBind(_filter, m => m.Filter, (t, v) => t.Filter = v, new TextBoxAdapterWithDefault(_filter, true));
            AddBindings(new IDisposable[]
            {
                _assembliesTable.TwoWayBind(_viewModel, m => m.AssemblyName, (m, i) => m.AssemblyName = i, new AssemblySelectionAdapter(_assembliesTable)),
                _assembliesTable.TwoWayBind(_viewModel, m => m.Filter, (m, i) => m.Filter = i, new AssemblyFilterAdapter(_assembliesTable))
            });
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // _assembliesTable
            _assembliesTable = new DataGridView
            {
                ReadOnly = true,
                AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false
            };
            _assemblyNameColumn = new DataGridViewTextBoxColumn
            {
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            _assemblyVersionColumn = new DataGridViewTextBoxColumn
            {
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            ((System.ComponentModel.ISupportInitialize)(_assembliesTable)).BeginInit();
            _assembliesTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _assembliesTable.Columns.AddRange(new DataGridViewColumn[] { _assemblyNameColumn, _assemblyVersionColumn }); ;
            _assembliesTable.Dock = DockStyle.Fill;
            _assembliesTable.Location = new Point(0, 0);
            _assembliesTable.Name = "AssembliesView";
            _assembliesTable.RowTemplate.Height = rowHeight;
            _assemblyNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _assemblyNameColumn.HeaderText = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AssemblyColumnLabel;
            _assemblyNameColumn.Name = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AssemblyColumnLabel;
            _assemblyVersionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _assemblyVersionColumn.HeaderText = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AssemblyVersionColumnLabel;
            _assemblyVersionColumn.Name = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AssemblyVersionColumnLabel;
            ((System.ComponentModel.ISupportInitialize)(_assembliesTable)).EndInit();
            //_tableLayoutPanel
            _tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
            };
            _tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _tableLayoutPanel.RowCount = 3;
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle { SizeType = System.Windows.Forms.SizeType.Percent, Height = 10f });
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle { SizeType = System.Windows.Forms.SizeType.Percent, Height = 10f });
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle { SizeType = System.Windows.Forms.SizeType.Percent, Height = 80f });
            var header = DesignControlFactory.Header(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.ChooseAssemblyWithDataSourceDefinition);
            header.Dock = DockStyle.Fill;
            header.TextAlign = ContentAlignment.MiddleLeft;
            header.AutoSize = true;
            _tableLayoutPanel.Controls.Add(header, 0, 0);
            var lbl = DesignControlFactory.Label(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.FilterLabel);
            lbl.Dock = DockStyle.Left;
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            lbl.Margin = new Padding(0, 0, 3, 0);
            lbl.Padding = new Padding(0, lbl.Padding.Top, lbl.Padding.Right, lbl.Padding.Bottom);
            lbl.AutoSize = true;
            _filter = DesignControlFactory.TextBox(t =>
            {
                t.Dock = DockStyle.Fill;
                t.WordWrap = true;
            }, true);
            var panel = new Panel { Dock = DockStyle.Fill };
            panel.Controls.Add(_filter);
            panel.Controls.Add(lbl);
            panel.Margin = new Padding(0);
            _tableLayoutPanel.Controls.Add(panel, 0, 1);
            _tableLayoutPanel.Controls.Add(_assembliesTable, 0, 2);
            this.Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }

        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private TextBox _filter;

        private DataGridView _assembliesTable;
        private System.Windows.Forms.DataGridViewTextBoxColumn _assemblyNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _assemblyVersionColumn;
    }
}
