/*
 * Edits the category field of the chart's selected plot in the chart wizard, with one editor bound
 * to the expression of the first category value and one to the category's sort direction. The
 * field editor binds to Values[0], so the constructor first adds an empty-string placeholder value
 * when there is none. While hosted on a designer action page, the control restores that
 * placeholder whenever the page turns active with no category values, then rebuilds the field
 * editor and layout.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	internal class ChartWizardCategoryEditor : ChartWizardCategoryEditorBase
	{
		private CategoryEncodingDesigner _category;
		private bool _subscribedOnIsActive;

		public ChartWizardCategoryEditor(IServiceProvider serviceProvider, DvChartDesigner designer)
			: base(serviceProvider, designer, DvChartSmartPanel.ChartWizardDataCategoriesGroupLabel)
		{
			_category = ChartDesigner?.SelectedPlot?.Encodings?.Category;
			if (_category.Values.Count == 0)
			{
				ChartDesigner.AddCategoryValueToPlot(ExpressionInfo.EmptyString);
			}

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AccessibleName = "CategoryPanel";
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, _category.Values[0], ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardSortDirectionLabel, _category, SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";

			RebuildLayout();
		}

		/// <summary>
		/// Detaches the handler from the current parent page and clears the flag; if the parent is
		/// not a designer action page, nothing changes.
		/// </summary>
		private void UnsubscribeOnIsActive()
		{
			if (_subscribedOnIsActive)
			{
				var designerActionPage = Parent as Services.UI.DesignerActionUI.DesignerActionPage;
				if (designerActionPage != null)
				{
					designerActionPage.IsActiveChanged -= AsDesignerActionPage_IsActiveChanged;
					_subscribedOnIsActive = false;
				}
			}
		}

		private void SubscribeOnIsActive()
		{
			// Removing first keeps the handler from being attached twice to the same page when the
			// parent is set more than once.
			UnsubscribeOnIsActive();

			if (!_subscribedOnIsActive)
			{
				var designerActionPage = Parent as Services.UI.DesignerActionUI.DesignerActionPage;
				if (designerActionPage != null)
				{
					designerActionPage.IsActiveChanged += AsDesignerActionPage_IsActiveChanged;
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
			UnsubscribeOnIsActive();
		}

		/// <summary>
		/// Handles the issue when Category.Values.Count=0 (unexpected behaviour).
		/// </summary>
		private void AsDesignerActionPage_IsActiveChanged(object sender, EventArgs e)
		{
			// Acts only when the page has become active and the values are empty, as after
			// ApplyProperties cleared them for an empty field.
			if (!((Services.UI.DesignerActionUI.DesignerActionPage)this.Parent).IsActive || _category.Values.Count > 0)
				return;
			ChartDesigner.AddCategoryValueToPlot(ExpressionInfo.EmptyString);
			// The old editor is bound to the value that was removed, so a new one is bound to the
			// placeholder just added; RebuildLayout then swaps it into Controls.
			RecreateFieldValue();
			RebuildLayout();
		}

		private void RecreateFieldValue()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, _category.Values[0], ExpressionPropertyName);
		}

		private void RebuildLayout()
		{
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
				Controls.Add(_sort);
			}
		}

		public override void ApplyProperties()
		{
			// A non-empty field is committed as the category's sorting field, while an empty one
			// removes all category values.
			if (!_fieldValue.ValueAsExpression.IsEmptyString)
			{
				var sortingField = ComponentProperty.Create(_category, SortingFieldPropertyName);
				string catDisplayName = _category.Values[0].Component.Value.GetDisplayName();
				var axis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.X
					 && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
				// The X axis title is replaced only while it still holds the default text, so a
				// title the user entered is kept.
				if (axis != null && axis.Title == "Category")
					axis.Title = ExpressionInfo.FromString(catDisplayName);
				var newCategoryValue = _fieldValue.ComponentProperty.GetValue();
				sortingField.SetValue(newCategoryValue);
			}
			else
			{
				ChartDesigner.SelectedPlot.Encodings.Category.Values.ClearWithNotify();
			}
		}
	}
}
