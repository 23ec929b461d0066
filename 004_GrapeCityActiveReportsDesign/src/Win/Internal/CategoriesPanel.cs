/*
 * Shows a "Categories" group with two labelled combo boxes, group-by field and sorting, filled
 * from the given ChartCategoryViewModel and bound two-way to its GroupBy and SortingValue. The
 * constructor builds the controls first and binds them after, since the bindings need the combo
 * boxes to exist.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CategoriesPanel : BindableControl
	{
		private readonly ChartCategoryViewModel _viewModel;
		private ComboBox _groupBy;
		private ComboBox _sorting;
		public CategoriesPanel(ChartCategoryViewModel viewModel, DesignControlFactory ui) : base(ui)
		{
			// Stored before InitializeComponent, which reads Fields and SortingValues from it to
			// fill the combo boxes.
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		public void SetFocusName()
		{
			// Replaces the "Categories_GroupBy_Name" name given in InitializeComponent with
			// "DefaultFocus".
			if (_groupBy != null)
				_groupBy.Name = "DefaultFocus";
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Dock = DockStyle.Top;
			Padding = new Padding(0, 0, 0, 33);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			_groupBy = CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
			_groupBy.Name = "Categories_GroupBy_Name";
			_groupBy.AccessibleName = "Categories_GroupBy";
			_sorting = CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
			_sorting.AccessibleName = "Categories_Sorting";
			var sortingTable = new TableLayoutPanel
			{
				RowCount = 2,
				ColumnCount = 3,
				AutoSize = true,
				Dock = DockStyle.Top,
				Margin = Padding.Empty,
				Padding = new Padding(0, 0, 0, 24)
			};
			sortingTable.RowStyles.Add(DesignControlFactory.RowAuto());
			sortingTable.RowStyles.Add(DesignControlFactory.RowAuto());
			sortingTable.ColumnStyles.Add(DesignControlFactory.Column(125));
			sortingTable.ColumnStyles.Add(DesignControlFactory.ColumnAuto());
			sortingTable.ColumnStyles.Add(DesignControlFactory.ColumnFill());
			sortingTable.Controls.Add(CreateLabel(DataBindingWizardResources.GroupByCaption), 0, 0);
			sortingTable.Controls.Add(CreateLabel(DataBindingWizardResources.SortingCaption), 0, 1);
			sortingTable.Controls.Add(_groupBy, 1, 0);
			sortingTable.Controls.Add(_sorting, 1, 1);
			var group = DesignControlFactory.Group(DataBindingWizardResources.CategoriesTitle, sortingTable);
			group.Font = DesignControlFactory.TextFont;
			group.Dock = DockStyle.Top;
			group.AutoSize = true;
			Controls.Add(group);
			ResumeLayout();
		}

		private Label CreateLabel(string title)
		{
			return DesignControlFactory.Label(title, l =>
			{
				l.Padding = LayoutConstants.GroupRadioButtonMargin;
				l.Dock = DockStyle.Top;
				l.AutoSize = true;
			});
		}

		/// <summary>
		/// Items are shown by their Name property; the list is filled once here and is not
		/// refreshed later.
		/// </summary>
		private ComboBox CreateComboBox(object[] items)
		{
			ComboBox comboBox = DesignControlFactory.ComboBox(false, false);
			comboBox.DisplayMember = "Name";
			comboBox.Width = 360;
			comboBox.Margin = LayoutConstants.GroupComboBoxMargin;
			comboBox.Dock = DockStyle.Top;
			comboBox.Items.AddRange(items);
			return comboBox;
		}
		private void BindToModel()
		{
			// Clearing first keeps a repeated call from stacking a second set of bindings on the
			// same controls.
			ClearBindings();
			AddBindings(
				_groupBy.TwoWayBind(
				_viewModel, m => m.GroupBy,
				(vm, value) => vm.GroupBy = value, new ComboBoxValueAdapter<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>(_groupBy)),
				_sorting.TwoWayBind(_viewModel, m => m.SortingValue, (vm, value) => vm.SortingValue = value, new ComboBoxValueAdapter<SortingOption>(_sorting)));
		}
	}
}
