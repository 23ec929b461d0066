/*
 * Builds the assembly-choice page from a header, a filter text box and a read-only grid of
 * assembly names and versions, then ties them to the view model. The filter box binds to the
 * model's Filter. The grid binds to both AssemblyName and Filter through two separate adapters.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class AssemblySelectionPage : BindingPanel
    {
        static AssemblySelectionPage()
        {
            rowHeight = DpiScaler.ScaleToCurrentDpiX(25);
        }

        public void BindToModel()
        {
            // Drops earlier bindings so that a repeated call starts from an empty set.
            ClearBindings();
            _viewModel.TwoWayBind(
                _filter,
                m => m.Filter,
                (m, v) => m.Filter = v,
                new TextBoxAdapterWithDefault(_filter, true)
            );
            // The grid carries two bindings: one for the chosen assembly name and one for the
            // filter text.
            AddBindings(
                _assembliesTable.TwoWayBind(
                    _viewModel,
                    m => m.AssemblyName,
                    (m, v) => m.AssemblyName = v,
                    new AssemblyNameAdapter(_assembliesTable)
                ),
                _assembliesTable.TwoWayBind(
                    _viewModel,
                    m => m.Filter,
                    (m, v) => m.Filter = v,
                    new AssemblyFilterAdapter(_assembliesTable)
                )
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

            ((ISupportInitialize)(_assembliesTable)).BeginInit();
            _assembliesTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _assembliesTable.Columns.AddRange(new DataGridViewColumn[] {
                    _assemblyNameColumn,
                    _assemblyVersionColumn
                });
            _assembliesTable.Dock = DockStyle.Fill;
            _assembliesTable.Location = new System.Drawing.Point(0, 0);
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
            _tableLayoutPanel.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            _tableLayoutPanel.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            _tableLayoutPanel.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 80F));

            Label description = ControlFactory.Header(DataBindingWizardResources.ChooseAssemblyWithDataSourceDefinition);
            description.Dock = DockStyle.Fill;
            description.TextAlign = ContentAlignment.MiddleLeft;
            description.AutoSize = true;
            _tableLayoutPanel.Controls.Add(description, 0, 0);

            Label filterLabel = ControlFactory.Label(DataBindingWizardResources.FilterLabel);
            filterLabel.Dock = DockStyle.Left;
            filterLabel.TextAlign = ContentAlignment.MiddleLeft;
            filterLabel.Margin = new Padding(0, 0, 3, 0);
            filterLabel.Padding = new Padding(0, filterLabel.Padding.Top, filterLabel.Padding.Right, filterLabel.Padding.Bottom);
            filterLabel.AutoSize = true;

            _filter = ControlFactory.TextBox(e =>
            {
                e.Dock = DockStyle.Fill;
                e.WordWrap = true;
            }, addWatermark: true);

            Panel tablePanel = new();
            tablePanel.Dock = DockStyle.Fill;
            tablePanel.Controls.Add(_filter);
            tablePanel.Controls.Add(filterLabel);

            tablePanel.Margin = new Padding(0);
            _tableLayoutPanel.Controls.Add(tablePanel, 0, 1);
            _tableLayoutPanel.Controls.Add(_assembliesTable, 0, 2);

            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }
    }
}
