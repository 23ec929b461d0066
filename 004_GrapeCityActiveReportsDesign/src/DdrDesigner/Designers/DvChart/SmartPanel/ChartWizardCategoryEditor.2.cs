/*
 * Edits the category encoding of the chart designer's selected plot. It shows a heading label, a
 * field editor bound to the first category value, and a sort-direction editor bound to the
 * category. The constructor and RecreateFieldValue both read Values[0], so an empty category value
 * is added first whenever the list is empty. Once the control sits inside a DesignerActionPage, it
 * listens for IsActiveChanged and rebuilds the field editor on a blank value if the values were
 * cleared in the meantime. ApplyProperties either copies the chosen field into the sorting field
 * and retitles a default category axis, or clears the category values.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class ChartWizardCategoryEditor : ChartWizardCategoryEditorBase
    {
        private CategoryEncodingDesigner _category;
        private bool _subscribedOnIsActive;

        public ChartWizardCategoryEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner, DvChartSmartPanel.ChartWizardDataCategoriesGroupLabel)
        {
            _category = ChartDesigner?.SelectedPlot?.Encodings?.Category;
            // A blank value is added here so that InitializeComponent can bind the field editor to
            // Values[0].
            if (_category.Values.Count == 0)
                ChartDesigner.AddCategoryValueToPlot(ExpressionInfo.EmptyString);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AccessibleName = "CategoryPanel";
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel,
                _category.Values[0],
                ExpressionPropertyName);
            _fieldValue.AccessibleName = "FieldValuePanel";
            _sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardSortDirectionLabel,
                _category, SortDirectionPropertyName);
            _sort.AccessibleName = "SortPanel";
            RebuildLayout();
        }

        /// <summary>
        /// Detaches only when a handler is recorded and Parent is still a page; otherwise the flag
        /// stays true.
        /// </summary>
        private void UnsubscribeOnIsActive()
        {
            var page = Parent as DesignerActionPage;
            if (_subscribedOnIsActive)
            {
                if (page != null)
                {
                    page.IsActiveChanged -= AsDesignerActionPage_IsActiveChanged;
                    _subscribedOnIsActive = false;
                }
            }
        }

        private void SubscribeOnIsActive()
        {
            // Detaching first keeps repeated parent changes from attaching a second handler to the
            // same page.
            UnsubscribeOnIsActive();
            var page = Parent as DesignerActionPage;
            if (!_subscribedOnIsActive)
            {
                if (page != null)
                {
                    page.IsActiveChanged += AsDesignerActionPage_IsActiveChanged;
                    _subscribedOnIsActive = true;
                }
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            SubscribeOnIsActive();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            // Detaching after the handle is gone stops the page from calling into a destroyed
            // control.
            UnsubscribeOnIsActive();
        }

        private void AsDesignerActionPage_IsActiveChanged(object sender, EventArgs e)
        {
            // The cast holds because SubscribeOnIsActive attaches this handler only when Parent is
            // a DesignerActionPage.
            if (((DesignerActionPage)Parent).IsActive)
            {
                // Values become empty when ApplyProperties cleared them for an empty field, so
                // returning to the page restores a blank value to edit.
                if (_category.Values.Count == 0)
                {
                    ChartDesigner.AddCategoryValueToPlot(ExpressionInfo.EmptyString);
                    // The old editor is still bound to the removed value, so a new one is built,
                    // and RebuildLayout then swaps it into Controls.
                    RecreateFieldValue();
                    RebuildLayout();
                }
            }
        }

        private void RecreateFieldValue()
        {
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel,
                _category.Values[0], ExpressionPropertyName);
        }

        private void RebuildLayout()
        {
            // Layout is suspended so that clearing and re-adding the three controls causes a
            // single layout pass.
            using (new Controls.SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_label);
                Controls.Add(_fieldValue);
                Controls.Add(_sort);
            }
        }

        public override void ApplyProperties()
        {
            // A non-empty field expression is stored; an empty one drops the category entirely in
            // the else branch.
            if (!_fieldValue.ValueAsExpression.IsEmptyString)
            {
                ComponentProperty itemProperty = ComponentProperty.Create(_category, SortingFieldPropertyName);
                string displayableTitle = _category.Values[0].Component.Value.GetDisplayName();
                var categoryAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Category && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                // The title is replaced only while it still equals the default "Category", so a
                // title the user typed is kept.
                if (categoryAxis != null && categoryAxis.Title == "Category")
                    categoryAxis.Title = ExpressionInfo.FromString(displayableTitle);
                // The field editor's current value is written to the sorting field, so the
                // category is sorted by the same field it shows.
                object value = _fieldValue.ComponentProperty.GetValue();
                itemProperty.SetValue(value);
            }
            else
                ChartDesigner.SelectedPlot.Encodings.Category.Values.ClearWithNotify();
        }
    }
}
