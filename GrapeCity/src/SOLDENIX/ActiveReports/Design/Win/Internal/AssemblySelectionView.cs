/*
 * Shows the view model's assemblies as name and version rows under a filter text box, and keeps
 * the selected row and the filter in step with the model through two-way bindings. The constructor
 * fills the grid, binds it, selects the row for the model's current name, and then puts a grey
 * placeholder in the filter box that focus events clear and restore. The filter box and the grid
 * are both bound to the model's Filter, so typed text reaches the grid's row visibility through
 * the model.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AssemblySelectionView : BindingPanelBase
	{
		private TableLayoutPanel _tableLayoutPanel;
		private TextBox _filter;
		private DataGridView _assembliesTable;
		private DataGridViewTextBoxColumn _assemblyNameColumn;
		private DataGridViewTextBoxColumn _assemblyVersionColumn;

		private AssemblyReferenceViewModel _viewModel;
		public AssemblySelectionView(AssemblyReferenceViewModel viewModel, ControlFactory service) : base(service)
		{
			_viewModel = viewModel;
			InitializeComponent();


			// Rows are added before BindToModel so the name and filter adapters find rows to
			// select and hide.
			foreach (var reference in _viewModel.Assemblies.ToArray())
			{
				_assembliesTable.Rows.Add(new object[] { reference.AssemblyName, reference.AssemblyVersion });
			}
			BindToModel();
			// The model's current name is selected here after binding. A null or empty name skips
			// this search.
			var selected = _viewModel.AssemblyName;
			if (!string.IsNullOrEmpty(selected))
				for (int i = 0; i < _assembliesTable.Rows.Count; i++)
				{
					if (_assembliesTable.Rows[i].Cells[0].Value.ToString() == selected.ToString())
					{
						_assembliesTable.Rows[i].Selected = true;
						// A row hidden by the filter is only marked selected, because WinForms
						// throws when CurrentCell is set to a cell in an invisible row.
						if (!_assembliesTable.Rows[i].Cells[0].Visible)
							break;
						_assembliesTable.CurrentCell = _assembliesTable.Rows[i].Cells[0];
						break;
					}
				}
			//Make filter look like placeholder
			_filter.Text = DataBindingWizardResources.FilterInputLabel;
			// The placeholder is written after binding. The filter adapter ignores text equal to
			// it, so the model's filter is not set to the label.
			_filter.ForeColor = Color.Gray;
			_filter.GotFocus += (object sender, EventArgs e) =>
			{
				_filter.ForeColor = Color.Black;
				// Only the placeholder is cleared, so text the user typed survives refocusing.
				if (_filter.Text == DataBindingWizardResources.FilterInputLabel)
					_filter.Text = "";
			};
			_filter.LostFocus += (object sender, EventArgs e) =>
			{
				if (string.IsNullOrEmpty(_filter.Text))
				{
					_filter.ForeColor = Color.Gray;
					_filter.Text = DataBindingWizardResources.FilterInputLabel;
				}
			};
		}

		/// <summary>
		/// ClearBindings first drops the bindings registered earlier through AddBindings, and then
		/// the filter box and grid bindings are created again.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			_viewModel.TwoWayBind(_filter, m => m.Filter, (m, val) => m.Filter = val, new GrapeCity.ActiveReports.Design.DataBindingWizard.Views.TextBoxAdapterWithDefault(_filter));
			// The grid follows both the model's selected name (row selection) and its filter (row
			// visibility).
			AddBindings(
				_assembliesTable.TwoWayBind(_viewModel, m => m.AssemblyName, (m, val) => m.AssemblyName = val, new AssemblyNameAdapter(_assembliesTable)),
				_assembliesTable.TwoWayBind(_viewModel, m => m.Filter, (m, val) => m.Filter = val, new AssemblyFilterAdapter(_assembliesTable))
				);
		}

		/// <summary>
		/// The grid is read-only, allows one full-row selection, has no new-row line and has
		/// unsortable columns. Rows therefore keep the order they were added in, and Cells[0] is
		/// always the name column the adapters read. Layout rows split the height 10/10/80 percent
		/// among the header, the filter and the grid.
		/// </summary>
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
			_assembliesTable.Columns.AddRange(
			   new DataGridViewColumn[] {
					this._assemblyNameColumn,
					this._assemblyVersionColumn});
			_assembliesTable.Dock = DockStyle.Fill;
			_assembliesTable.Location = new Point(0, 0);
			_assembliesTable.Name = "AssembliesView";
			_assembliesTable.RowTemplate.Height = 25;

			_assemblyNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_assemblyNameColumn.HeaderText = DataBindingWizardResources.AssemblyColumnLabel;
			_assemblyNameColumn.Name = DataBindingWizardResources.AssemblyColumnLabel;

			_assemblyVersionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			_assemblyVersionColumn.HeaderText = DataBindingWizardResources.AssemblyVersionColumnLabel;
			_assemblyVersionColumn.Name = DataBindingWizardResources.AssemblyVersionColumnLabel;

			((System.ComponentModel.ISupportInitialize)(_assembliesTable)).EndInit();


			_tableLayoutPanel = new TableLayoutPanel();
			_tableLayoutPanel.Dock = DockStyle.Fill;
			_tableLayoutPanel.ColumnCount = 1;
			_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			_tableLayoutPanel.RowCount = 3;
			_tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 10 });
			_tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 10 });
			_tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 80 });
			var header = ControlFactory.Header(DataBindingWizardResources.ChooseAssemblyWithDataSourceDefinition);
			header.Dock = DockStyle.Fill;
			header.TextAlign = ContentAlignment.MiddleLeft;
			header.AutoSize = true;
			_tableLayoutPanel.Controls.Add(header, 0, 0);

			var label = ControlFactory.Label(DataBindingWizardResources.FilterLabel);
			label.Dock = DockStyle.Left;
			label.TextAlign = ContentAlignment.MiddleLeft;
			label.Margin = new Padding(0, 0, 3, 0);
			label.Padding = new Padding(0, label.Padding.Top, label.Padding.Right, label.Padding.Bottom);
			label.AutoSize = true;
			_filter = ControlFactory.TextBox(x => { x.Dock = DockStyle.Fill; x.WordWrap = true; }, true);
			var panel = new Panel() { Dock = DockStyle.Fill, };
			panel.Controls.Add(_filter);
			panel.Controls.Add(label);
			panel.Margin = new Padding(0);
			_tableLayoutPanel.Controls.Add(panel, 0, 1);

			_tableLayoutPanel.Controls.Add(_assembliesTable, 0, 2);
			this.Controls.Add(_tableLayoutPanel);
			ResumeLayout(true);
		}
	}
}
