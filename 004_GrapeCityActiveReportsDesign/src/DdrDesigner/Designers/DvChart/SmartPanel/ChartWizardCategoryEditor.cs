/*
 * Edits the category encoding of the selected chart plot in a wizard panel, with a heading label,
 * a field editor bound to the first category value's expression and a sort-direction editor bound
 * to the category itself. The constructor makes sure at least one category value exists before the
 * editors are built, because the field editor binds to Values[0]. Once the panel sits on a
 * DesignerActionPage, it listens for the page becoming active. If the category values were cleared
 * in the meantime, it adds an empty value and rebuilds the field editor. ApplyProperties either
 * commits the chosen field or, when the field is empty, clears every category value.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel.Categories;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Property;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardCategoryEditor : ChartWizardCategoryEditorBase
	{
		public ChartWizardCategoryEditor(IServiceProvider serviceProvider, DvChartDesigner designer) : base(serviceProvider, designer, DvChartSmartPanel.ChartWizardDataCategoriesGroupLabel)
		{
			// The field editor binds to Values[0], so a category with no values gets a placeholder
			// empty-string value before InitializeComponent runs.
			_category = ChartDesigner?.SelectedPlot?.Encodings?.Category;
			if (_category.Values.Count == 0) ChartDesigner.AddCategoryValueToPlot(ExpressionInfo.EmptyString);
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AccessibleName = "CategoryPanel";

			_fieldValue = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel,
				_category.Values[0],
				ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_sort = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardSortDirectionLabel,
				_category,
				SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";
			RebuildLayout();
		}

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
			// Unsubscribing first resets the flag, so the handler is attached to whatever page is
			// the current Parent; the flag then stops a second += on that page.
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

		protected override void OnParentChanged(EventArgs args)
		{
			base.OnParentChanged(args);

			SubscribeOnIsActive();
		}

		protected override void OnHandleDestroyed(EventArgs args)
		{
			base.OnHandleDestroyed(args);
			// Detaching here stops the page's IsActiveChanged event from calling into an editor
			// whose handle is gone.
			UnsubscribeOnIsActive();
		}

		private void AsDesignerActionPage_IsActiveChanged(object sender, EventArgs e)
		{
			var parent = Parent as DesignerActionPage;
			if (!parent.IsActive) return;
			// Only a category that lost all its values, for example after ApplyProperties cleared
			// them for an empty field, gets a new placeholder and a rebuilt field editor bound to
			// the new Values[0]. Otherwise the existing editor still points at a live value, and
			// the method returns.
			if (_category.Values.Count == 0)
			{
				ChartDesigner.AddCategoryValueToPlot(ExpressionInfo.EmptyString);
			}
			else return;

			RecreateFieldValue();
			RebuildLayout();
		}

		private void RecreateFieldValue()
		{
			_fieldValue = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel,
				_category.Values[0],
				ExpressionPropertyName);
		}

		private void RebuildLayout()
		{
			// Controls are re-added in label, field, sort order while layout is suspended, so the
			// panel lays out once after the swap.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
				Controls.Add(_sort);
			}
		}

		public override void ApplyProperties()
		{
			if (!_fieldValue.ValueAsExpression.IsEmptyString)
			{
				// The chosen field expression is also written to the category's sorting field, so
				// sorting follows the field that groups the category.
				var sortingField = ComponentProperty.Create(_category, SortingFieldPropertyName);
				var needToRenameCategoryAxix =
					_category.Values[0].Component.Value.GetDisplayName();
				//div hard-codes axis titles, we need to change it if category name is changed
				var categoryAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == PageReportModel.DV.AxisType.Category && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
				// Only a title still equal to the literal "Category" is replaced by the display
				// name of the first category value, so a title the user edited is kept.
				if (categoryAxis != null && categoryAxis.Title == "Category")
				{
					categoryAxis.Title = ExpressionInfo.FromString(needToRenameCategoryAxix);
				}

				var newValue = _fieldValue.ComponentProperty.GetValue();
				sortingField.SetValue(newValue);
			}
			else
			{
				// An empty field removes every category value, which leaves the plot with no
				// category grouping until the page is activated again.
				ChartDesigner.SelectedPlot.Encodings.Category.Values.ClearWithNotify();
			}
		}
	}
}
