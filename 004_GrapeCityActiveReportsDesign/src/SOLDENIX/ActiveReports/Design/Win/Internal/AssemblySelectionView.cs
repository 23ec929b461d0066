/*
 * Builds a wizard panel for picking one assembly: a header, a filter text box with its label, and
 * a read-only grid of name and version columns that selects one whole row at a time. BindToModel
 * ties the box and grid to the view model, and the focus handlers swap gray prompt text in and out
 * of the empty filter box.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class AssemblySelectionView : BindingPanelBase
    {
        public void BindToModel()
        {
            ClearBindings();
            _viewModel.TwoWayBind(_filter, m => m.Filter, (m, value) => m.Filter = value, new TextBoxAdapterWithDefault(_filter, true));
            // The grid is bound twice, to the chosen assembly name and to the filter text.
            AddBindings(
                _viewModel.TwoWayBind(_assembliesTable, m => m.AssemblyName, (m, value) => m.AssemblyName = value, new AssemblyNameAdapter(_assembliesTable)),
                _viewModel.TwoWayBind(_assembliesTable, m => m.Filter, (m, value) => m.Filter = value, new AssemblyFilterAdapter(_assembliesTable)));
        }

        #region Designer
        private void InitializeComponent()
        {
            SuspendLayout();
            _assembliesTable = new DataGridView
            {
                ReadOnly = true,
                AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false
            };
            _assemblyNameColumn = new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable };
            _assemblyVersionColumn = new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable };
            ((ISupportInitialize)_assembliesTable).BeginInit();
            _assembliesTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _assembliesTable.Columns.AddRange(new DataGridViewColumn[] { _assemblyNameColumn, _assemblyVersionColumn });
            _assembliesTable.Dock = DockStyle.Fill;
            _assembliesTable.Location = new System.Drawing.Point(0, 0);
            _assembliesTable.Name = "AssembliesView";
            _assembliesTable.RowTemplate.Height = 25;
            _assemblyNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _assemblyNameColumn.HeaderText = DataBindingWizardResources.AssemblyColumnLabel;
            _assemblyNameColumn.Name = DataBindingWizardResources.AssemblyColumnLabel;
            _assemblyVersionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _assemblyVersionColumn.HeaderText = DataBindingWizardResources.AssemblyVersionColumnLabel;
            _assemblyVersionColumn.Name = DataBindingWizardResources.AssemblyVersionColumnLabel;
            ((ISupportInitialize)_assembliesTable).EndInit();

            _tableLayoutPanel = new TableLayoutPanel();
            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.ColumnCount = 1;
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.RowCount = 3;
            _tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 10 });
            _tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 10 });
            _tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 80 });
            var titleLabel = Ui.Header(DataBindingWizardResources.ChooseAssemblyWithDataSourceDefinition);
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            titleLabel.AutoSize = true;
            _tableLayoutPanel.Controls.Add(titleLabel, 0, 0);
            var filterLabel = Ui.Label(DataBindingWizardResources.FilterLabel);
            filterLabel.Dock = DockStyle.Left;
            filterLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            filterLabel.Margin = new Padding(0, 0, 3, 0);
            filterLabel.Padding = new Padding(0, filterLabel.Padding.Top, filterLabel.Padding.Right, filterLabel.Padding.Bottom);
            filterLabel.AutoSize = true;
            _filter = Ui.TextBox(a =>
            {
                a.Dock = DockStyle.Fill;
                a.WordWrap = true;
            }, true);

            var filterPanel = new Panel();
            filterPanel.Dock = DockStyle.Fill;
            filterPanel.Controls.Add(_filter);
            filterPanel.Controls.Add(filterLabel);
            filterPanel.Margin = new Padding(0);
            _tableLayoutPanel.Controls.Add(filterPanel, 0, 1);
            _tableLayoutPanel.Controls.Add(_assembliesTable, 0, 2);
            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }

        void filter_GotFocus(object sender, EventArgs e)
        {
            _filter.ForeColor = System.Drawing.Color.Black;
            // Typed text is kept on refocus; only the prompt text is cleared.
            if (_filter.Text == DataBindingWizardResources.FilterInputLabel)
            {
                _filter.Text = "";
            }
        }

        void filter_LostFocus(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_filter.Text))
            {
                _filter.ForeColor = System.Drawing.Color.Gray;
                _filter.Text = DataBindingWizardResources.FilterInputLabel;
            }
        }
        #endregion

    }
}
