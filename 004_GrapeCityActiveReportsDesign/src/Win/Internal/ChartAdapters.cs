/*
 * Builds two Windows Forms panels for a chart data-binding wizard, one for categories and one for
 * series. Each panel shows a group-by combo box and a sorting combo box inside a titled group.
 * Each constructor stores its view model, builds the controls from the model's field and sorting
 * lists, then binds them two-way to the model. The series panel also adds layout-type radio
 * buttons, and binds them, only when the model reports layout types as available.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.TableLayoutPanel;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class CategoriesPanel : BindingPanel
	{

		public CategoriesPanel(CategoriesViewModel viewModel, ControlFactory controlFactory)
			: base(controlFactory)
		{
			// _viewModel must be set before InitializeComponent, which fills the combo boxes from
			// its Fields and SortingValues.
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

        public void SetFocusName()
        {
            // Replaces the name set in InitializeComponent with "DefaultFocus"; does nothing if
            // the combo box has not been created.
            if (_groupBy != null)
	        {
		        _groupBy.Name = "DefaultFocus";
	        }
        }

		/// <summary>
		/// Lays out a two-row, three-column table with captions in a fixed 125-wide first column,
		/// combo boxes in an auto-sized second column and a filling third column, then wraps it in
		/// a titled group docked to the top.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Dock = DockStyle.Top;
			Padding = new Padding(0, 0, 0, 33);
			AutoScaleMode = AutoScaleMode.Font;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			_groupBy = CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
			_groupBy.Name = "Categories_GroupBy_Name";
			_groupBy.AccessibleName = "Categories_GroupBy";
			_sorting = CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
			_sorting.AccessibleName = "Categories_Sorting";
			var panel = new Panel
			{
				RowCount = 2,
				ColumnCount = 3,
				AutoSize = true,
				Dock = DockStyle.Top,
				Margin = Padding.Empty,
				Padding = new Padding(0, 0, 0, 24)
			};
			panel.RowStyles.Add(ControlFactory.RowAuto());
			panel.RowStyles.Add(ControlFactory.RowAuto());
			panel.ColumnStyles.Add(ControlFactory.Column(125));
			panel.ColumnStyles.Add(ControlFactory.ColumnAuto());
			panel.ColumnStyles.Add(ControlFactory.ColumnFill());
			panel.Controls.Add(CreateLabel(DataBindingWizardResources.GroupByCaption), 0, 0);
			panel.Controls.Add(CreateLabel(DataBindingWizardResources.SortingCaption), 0, 1);
			panel.Controls.Add(_groupBy, 1, 0);
			panel.Controls.Add(_sorting, 1, 1);
			var group = ControlFactory.Group(DataBindingWizardResources.CategoriesTitle, panel);
			group.Font = ControlFactory.TextFont;
			group.Dock = DockStyle.Top;
			group.AutoSize = true;
			Controls.Add(group);
			ResumeLayout();
		}

		private Label CreateLabel(string caption)
		{
			return ControlFactory.Label(caption, l =>
			{
				l.Padding = ColumnWidth.GroupRadioButtonMargin;
				l.Dock = DockStyle.Fill;
				l.AutoSize = true;
			});
		}

		private ComboBox CreateComboBox(object[] items)
		{
			var cb = ControlFactory.ComboBox(false, false);
			// Makes the list show each item's Name property for both fields and sorting options.
			cb.DisplayMember = "Name";
			cb.Width = 360;
			cb.Margin = ColumnWidth.GroupComboBoxMargin;
			cb.Dock = DockStyle.Fill;
			cb.Items.AddRange(items);
			return cb;
		}

		private void BindToModel()
		{
			ClearBindings();
			// The setter lambdas write the selected GroupBy and SortingValue into the model, and
			// the getters read them back; each adapter converts between the combo selection and
			// the typed value.
			AddBindings(
				_groupBy.TwoWayBind(_viewModel, m => m.GroupBy, (a, b) => a.GroupBy = b, new ComboBoxValueAdapter<ISchemaField>(_groupBy)),
				_sorting.TwoWayBind(_viewModel, m => m.SortingValue, (a, b) => a.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sorting)));
		}
	}

	internal partial class SeriesPanel : BindingPanel
	{
		public SeriesPanel(SeriesViewModel viewModel, ControlFactory controlFactory)
			: base(controlFactory)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

        public void SetFocusName()
        {
			if (_groupBy != null)
			{
				_groupBy.Name = "DefaultFocus";
			}
        }

		/// <summary>
		/// Uses the same layout as the categories panel but with three rows and no bottom padding;
		/// the third row is filled only when IsLayoutTypeAvailable is true.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Dock = DockStyle.Top;
			AutoScaleMode = AutoScaleMode.Font;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			_groupBy = CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
			_groupBy.Name = "Series_GroupBy_Name";
			_groupBy.AccessibleName = "Series_GroupBy";
			_sorting = CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
			_sorting.AccessibleName = "Series_Sorting";
			var panel = new Panel
			{
				RowCount = 3,
				ColumnCount = 3,
				AutoSize = true,
				Dock = DockStyle.Top,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
			};
			panel.RowStyles.Add(ControlFactory.RowAuto());
			panel.RowStyles.Add(ControlFactory.RowAuto());
			panel.RowStyles.Add(ControlFactory.RowAuto());
			panel.ColumnStyles.Add(ControlFactory.Column(125));
			panel.ColumnStyles.Add(ControlFactory.ColumnAuto());
			panel.ColumnStyles.Add(ControlFactory.ColumnFill());
			panel.Controls.Add(CreateLabel(DataBindingWizardResources.GroupByCaption, ColumnWidth.GroupRadioButtonMargin), 0, 0);
			panel.Controls.Add(CreateLabel(DataBindingWizardResources.SortingCaption, ColumnWidth.GroupRadioButtonMargin), 0, 1);
			panel.Controls.Add(_groupBy, 1, 0);
			panel.Controls.Add(_sorting, 1, 1);
			if (_viewModel.IsLayoutTypeAvailable)
				AddGroupingType(panel);
			var group = ControlFactory.Group(DataBindingWizardResources.SeriesTitle, panel);
			group.Font = ControlFactory.TextFont;
			group.Dock = DockStyle.Top;
			group.AutoSize = true;
			Controls.Add(group);
			ResumeLayout();
		}

		private void AddGroupingType(Panel panel)
		{
			panel.Controls.Add(CreateLabel(DataBindingWizardResources.LayoutTypeCaption, new Padding(1)), 0, 2);
			_layoutType = new System.Windows.Forms.TableLayoutPanel
			{
				RowCount = 2,
				ColumnCount = 1,
				AutoSize = true,
				Dock = DockStyle.Top,
				Margin = Padding.Empty,
				Padding = new Padding(0, 0, 0, 4)
			};

			_layoutType.RowStyles.Add(ControlFactory.RowAuto());
			_layoutType.RowStyles.Add(ControlFactory.RowAuto());
			_layoutType.ColumnStyles.Add(ControlFactory.ColumnFill());
			// Cluster goes in row 0 and Stack in row 1; a percentage-stack option is placed in row
			// 2 only when the model allows it.
			var rb = CreateRadioButton(DataBindingWizardResources.LayoutTypeCluster, ColumnWidth.GroupRadioButtonMargin);
			_layoutType.Controls.Add(rb, 0, 0);
			rb = CreateRadioButton(DataBindingWizardResources.LayoutTypeStack, ColumnWidth.GroupRadioButtonMargin);
			_layoutType.Controls.Add(rb, 0, 1);
			if (_viewModel.IsPercentageStackLayoutAvailable)
			{
				rb = CreateRadioButton(DataBindingWizardResources.LayoutTypePercentageStack, ColumnWidth.GroupRadioButtonMargin);
				_layoutType.Controls.Add(rb, 0, 2);
			}

			// The radio-button table sits in column 1 of row 2, beside the layout-type caption.
			panel.Controls.Add(_layoutType, 1, 2);
		}

		private Label CreateLabel(string caption, Padding padding)
		{
			return ControlFactory.Label(caption, l =>
			{
				l.Padding = padding;
				l.Dock = DockStyle.Fill;
			});
		}

		private RadioButton CreateRadioButton(string caption, Padding padding)
		{
			return ControlFactory.RadioButton(caption, r =>
			{
				r.Margin = Padding.Empty;
				r.Padding = padding;
				r.Dock = DockStyle.Fill;
			});
		}

		private ComboBox CreateComboBox(object[] items)
		{
			var cb = ControlFactory.ComboBox(false, false);
			cb.DisplayMember = "Name";
			cb.Width = 360;
			cb.Margin = ColumnWidth.GroupComboBoxMargin;
			cb.Dock = DockStyle.Fill;
			cb.Items.AddRange(items);
			return cb;
		}

		private void BindToModel()
		{
			ClearBindings();
			AddBindings(
				_groupBy.TwoWayBind(_viewModel, m => m.GroupBy, (a, b) => a.GroupBy = b, new ComboBoxValueAdapter<ISchemaField>(_groupBy)),
				_sorting.TwoWayBind(_viewModel, m => m.SortingValue, (a, b) => a.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sorting)));
			// Tests the same condition as InitializeComponent, so _layoutType is bound only when
			// it was created.
			if (_viewModel.IsLayoutTypeAvailable)
			{
				// The adapter maps the checked radio button inside _layoutType to a LayoutType
				// value.
				AddBindings(_layoutType.TwoWayBind(_viewModel, m => m.LayoutType, (a, b) => a.LayoutType = b, new RadioButtonsContainerAdapter<LayoutType>(_layoutType)));
			}
		}
	}
}
