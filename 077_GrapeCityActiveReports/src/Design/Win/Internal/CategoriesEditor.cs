/*
 * Shows a titled categories group with two combo boxes, group-by and sorting. They are filled once
 * at construction from the view model's Fields and SortingValues and bound two ways to its GroupBy
 * and SortingValue. The controls must exist before BindToModel runs, so the constructor builds
 * them first.
 */
using DesignMetrics = GrapeCity.ActiveReports.Design.Win.Internal.LayoutConstants;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class CategoriesEditor : PanelBase
  {
    private readonly CategoriesViewModel _viewModel;
    private ComboBox _groupBy;
    private ComboBox _sorting;

    public CategoriesEditor(CategoriesViewModel viewModel, ControlFactory provider)
      : base(provider)
    {
      _viewModel = viewModel;
      InitializeComponent();
      BindToModel();
    }

    /// <summary>
    /// Replaces the name set in InitializeComponent. It does nothing if the group-by box has not
    /// been created.
    /// </summary>
    public void SetFocusName()
    {
      if (_groupBy != null)
        _groupBy.Name = "DefaultFocus";
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      Dock = DockStyle.Top;
      Padding = new Padding(0, 0, 0, 33);
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);

      _groupBy = CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
      _groupBy.Name = "Categories_GroupBy_Name";
      _groupBy.AccessibleName = "Categories_GroupBy";
      _sorting = CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
      _sorting.AccessibleName = "Categories_Sorting";

      var categories = new TableLayoutPanel()
      {
        RowCount = 2,
        ColumnCount = 3,
        AutoSize = true,
        Dock = DockStyle.Top,
        Margin = Padding.Empty,
        Padding = new Padding(0, 0, 0, 24)
      };
      categories.RowStyles.Add(ControlFactory.RowAuto());
      categories.RowStyles.Add(ControlFactory.RowAuto());
      categories.ColumnStyles.Add(ControlFactory.Column(125));
      categories.ColumnStyles.Add(ControlFactory.ColumnAuto());
      categories.ColumnStyles.Add(ControlFactory.ColumnFill());
      categories.Controls.Add(CreateLabel(DataBindingWizardResources.GroupByCaption), 0, 0);
      categories.Controls.Add(CreateLabel(DataBindingWizardResources.SortingCaption), 0, 1);
      categories.Controls.Add(_groupBy, 1, 0);
      categories.Controls.Add(_sorting, 1, 1);
      var categoriesGroup = ControlFactory.Group(DataBindingWizardResources.CategoriesTitle, categories);
      categoriesGroup.Font = ControlFactory.TextFont;
      categoriesGroup.Dock = DockStyle.Top;
      categoriesGroup.AutoSize = true;
      Controls.Add(categoriesGroup);
      ResumeLayout();
    }

    private Label CreateLabel(string text) =>
      ControlFactory.Label(text, SetDefaults);

    /// <summary>
    /// Items are shown by their Name member. The item list is fixed here and nothing in this class
    /// refreshes it later.
    /// </summary>
    private ComboBox CreateComboBox(object[] items)
    {
      var comboBox = ControlFactory.ComboBox(false, false);
      comboBox.DisplayMember = "Name";
      comboBox.Width = 360;
      comboBox.Margin = DesignMetrics.GroupComboBoxMargin;
      comboBox.Dock = DockStyle.Top;
      comboBox.Items.AddRange(items);

      return comboBox;
    }

    private static void SetDefaults(Label label)
    {
      label.Padding = DesignMetrics.GroupRadioButtonMargin;
      label.Dock = DockStyle.Top;
      label.AutoSize = true;
    }

    private void BindToModel()
    {
      // Removes earlier bindings so that a repeated call does not add a second set on top of the
      // first.
      ClearBindings();
      AddBindings(
        _groupBy.TwoWayBind(_viewModel, m => m.GroupBy, (a, b) => a.GroupBy = b, new ComboBoxValueAdapter<Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>(_groupBy)),
        _sorting.TwoWayBind(_viewModel, m => m.SortingValue, (a, b) => a.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sorting))
      );
    }
  }
}
