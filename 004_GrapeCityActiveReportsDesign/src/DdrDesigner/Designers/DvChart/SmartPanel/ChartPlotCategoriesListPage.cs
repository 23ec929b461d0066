/*
 * Edits a plot's category field list in the chart smart panel. The field list, the shared category
 * object and the plot's category values are tied together by the selection. When a field is
 * selected, the page adds an expression editor for that field plus sorting editors bound to the
 * category as a whole. When the selection empties, those editors are removed again. A flag tracks
 * which layout is present, so each selection change either builds, strips or rebinds the editors.
 * It then raises ItemChanged so listeners can refresh.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartPlotCategoriesListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor, IControllableAddEditor
  {
    /// <summary>
    /// True while the expression and sorting editors are in Controls;
    /// OnSelectedCategoryFieldChanged reads it to choose between building, removing or rebinding
    /// them.
    /// </summary>
    private bool _valueEditorInitialized;

    public ChartPlotCategoriesListPage(DvChartDesigner provider)
      : base(provider, "PlotCategories_Panel")
    {
      // The plot's category values must be captured before InitializeComponent, and editors are
      // only built when at least one value already exists.
      this._categoryValues = provider.SelectedPlot.Encodings.Category.Values;
      this.InitializeComponent();
      if (this._categoryValues.Count > 0)
        this.InitializeCategoryValueEditor();
      this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
    }

    private void OnVisibleChanged(object sender, EventArgs e)
    {
      // When the list has emptied but the editors are still shown, re-evaluating the selection
      // lets them be torn down.
      if (this._categoryFields.Items.Count == 0 && this._valueEditorInitialized)
        this.OnSelectedCategoryFieldChanged();
      if (this._categoryFields.Items.Count > 0)
      {
        // Showing the page always resets the selection to the first field and rebinds the editors
        // to it.
        this._categoryFields.SelectedIndex = 0;
        this.OnSelectedCategoryFieldChanged();
      }
      // The toolbar may not exist yet, so its button state is refreshed only when it is present.
      this._fieldsCollectionToolbar?.UpdateButtonState();
    }

    private void InitializeCategoryValueEditor()
    {
      // The expression editor binds to the currently selected field, while the three sorting
      // editors below bind to the shared category, so they describe the category, not one field.
      this._fieldValue = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, (object) this.SelectedCategoryField, this._expressionPropertyName);
      ControlGroupHeadingLabel sortingLabel = new ControlGroupHeadingLabel(this.ServiceProvider);
      sortingLabel.Text = DvChartSmartPanel.SortingGroupLabel;
      this._sortingGroupLabel = sortingLabel;
      this._sortingField = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortingFieldLabel, (object) this._category, this._sortFieldPropertyName);
      this._sort = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortDirectionLabel, (object) this._category, this._sortDirectionPropertyName);
      this._sortingAggregate = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortingAggregateLabel, (object) this._category, this._sortAggregatePropertyName);
      using (new SuspendLayoutTransaction((Control) this, true))
      {
        // Controls is cleared and refilled so the fields group always comes first, followed by the
        // editors, with no duplicates if this runs again.
        this.Controls.Clear();
        this.Controls.Add((Control) this._fieldsControlGroup);
        this.Controls.Add((Control) this._fieldValue);
        this.Controls.Add((Control) this._sortingGroupLabel);
        this.Controls.Add((Control) this._sortingField);
        this.Controls.Add((Control) this._sort);
        this.Controls.Add((Control) this._sortingAggregate);
      }
      // The flag is set only after the controls are in place.
      this._valueEditorInitialized = true;
    }

    private void OnSelectedCategoryFieldIndexChanged(object sender, EventArgs e) => this.OnSelectedCategoryFieldChanged();

    /// <summary>
    /// Three cases: a field appeared with no editors, so build them; no field remains, so strip
    /// back to the fields group; otherwise only the expression editor is rebound to the new field,
    /// and the sorting editors stay bound to the category.
    /// </summary>
    private void OnSelectedCategoryFieldChanged()
    {
      if (this.SelectedCategoryField != null && !this._valueEditorInitialized)
        this.InitializeCategoryValueEditor();
      else if (this.SelectedCategoryField == null && this._valueEditorInitialized)
      {
        using (new SuspendLayoutTransaction((Control) this, true))
        {
          this.Controls.Clear();
          this.Controls.Add((Control) this._fieldsControlGroup);
        }
        this._valueEditorInitialized = false;
      }
      else if (this.SelectedCategoryField != null && this._valueEditorInitialized)
      {
        ComponentProperty componentProperty = ComponentProperty.Create((object) this.SelectedCategoryField, this._expressionPropertyName);
        this._fieldValue.ComponentProperty = componentProperty;
      }
      // Raised in every case, including when nothing changed in the layout.
      this.OnItemChanged();
    }

    private void OnItemChanged()
    {
      if (this.ItemChanged == null)
        return;
      this.ItemChanged((object) this, EventArgs.Empty);
    }

    public ExpressionDesigner SelectedCategoryField
    {
      get
      {
        // With no selection (-1) the first value stands in, so the editors still show something
        // while values exist; no values gives null.
        int selectedIndex = this._categoryFields.SelectedIndex;
        if (this._categoryValues == null || this._categoryValues.Count == 0 || selectedIndex > this._categoryValues.Count)
          return (ExpressionDesigner) null;
        return selectedIndex == -1 && this._categoryValues.Count > 0 ? this._categoryValues[0] : this._categoryValues[selectedIndex];
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotCategoriesContext;

    public void MoveUp()
    {
      // The index is read before BeginUpdate; BeginUpdate and EndUpdate in finally keep the list
      // from repainting mid-move and always resume it, even if the move throws.
      if (!this.CanMoveUp)
        return;
      int selectedIndex = this._categoryFields.SelectedIndex;
      this._categoryFields.BeginUpdate();
      try
      {
        ExpressionDesigner val = this._categoryValues[this._categoryFields.SelectedIndex];
        this._categoryValues.MoveUpWithNotify(val, selectedIndex);
        // Rebinds the expression editor to whatever value now sits at the selected index after the
        // swap.
        this.OnSelectedCategoryFieldChanged();
      }
      finally
      {
        this._categoryFields.EndUpdate();
      }
    }

    public void MoveDown()
    {
      if (!this.CanMoveDown)
        return;
      int selectedIndex = this._categoryFields.SelectedIndex;
      this._categoryFields.BeginUpdate();
      try
      {
        ExpressionDesigner val = this._categoryValues[this._categoryFields.SelectedIndex];
        this._categoryValues.MoveDownWithNotify(val, selectedIndex);
        this.OnSelectedCategoryFieldChanged();
      }
      finally
      {
        this._categoryFields.EndUpdate();
      }
    }

    public bool CanAdd()
    {
      // Adding categories is refused for Box, Pie and Funnel plots; every other plot type allows
      // it.
      return this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Box && this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Pie && this.ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Funnel;
    }

    public bool CanMoveUp => this._categoryFields.SelectedIndex > 0;

    /// <summary>
    /// For example, with 3 items this is true for indexes 0 and 1 and false for 2.
    /// </summary>
    public bool CanMoveDown => this._categoryFields.SelectedIndex < this._categoryFields.Items.Count - 1;

    public void AddItem()
    {
      if (!this.CanAdd())
        return;
      this._categoryFields.BeginUpdate();
      try
      {
        this._categoryValues.AddWithNotify();
        // The new value is taken to appear as the last list item, which is then selected.
        this._categoryFields.SelectedIndex = this._categoryFields.Items.Count - 1;
        this.OnSelectedCategoryFieldChanged();
      }
      finally
      {
        this._categoryFields.EndUpdate();
      }
    }

    public void Delete()
    {
      if (!this.CanDelete)
        return;
      int selectedIndex = this._categoryFields.SelectedIndex;
      this._categoryFields.BeginUpdate();
      try
      {
        ExpressionDesigner val = this._categoryValues[selectedIndex];
        this._categoryValues.RemoveWithNotify(val);
        // Selection repair after removal, e.g. 3 items with index 2 deleted leaves 2 items, so
        // index 1 is selected; deleting index 0 keeps index 0, now the former second item;
        // deleting the only item gives -1.
        if (this._categoryFields.Items.Count > 0 && selectedIndex >= this._categoryFields.Items.Count)
          this._categoryFields.SelectedIndex = this._categoryFields.Items.Count - 1;
        else
          this._categoryFields.SelectedIndex = this._categoryFields.Items.Count == 0 ? -1 : selectedIndex;
        this.OnSelectedCategoryFieldChanged();
      }
      finally
      {
        this._categoryFields.EndUpdate();
      }
    }

    public bool CanDelete => this._categoryFields.SelectedIndex >= 0;

    /// <summary>
    /// Returns the category values collection itself, not a snapshot.
    /// </summary>
    public ICollection GetEntries() => (ICollection) this._categoryValues;

    public event EventHandler ItemChanged;
  }
}
