/*
 * Edits a plot's subcategory. It binds a field editor to the first value of the first detail
 * encoding and a sort editor to that detail. ApplyProperties then either moves the field
 * expression into the color encoding and sorting field, or clears details, colors and sorting.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using System;
	using Controls;
	using Resources;
	using Services.UI.DesignerActionUI.Controls;
	using Enterprise.Data.Expressions;

	internal class ChartWizardSubcategoryEditor : ChartWizardCategoryEditorBase
	{
		protected DetailEncodingDesigner _currentDetail;
		protected DetailEncodingCollection _details;

		public ChartWizardSubcategoryEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string templateName)
			: base(serviceProvider, chartDesigner, templateName)
		{
			_details = chartDesigner?.SelectedPlot?.Encodings?.Details;
			// Adds an empty detail when there are none, so that _details[0] exists.
			if (_details.Count == 0)
				chartDesigner.AddDetailsToPlot(ExpressionInfo.EmptyString);
			_currentDetail = _details[0];
			InitializeComponent();
		}

		/// <summary>
		/// Virtual so that subclasses can build other controls; it runs after _currentDetail is
		/// set.
		/// </summary>
		protected virtual void InitializeComponent()
		{
			AccessibleName = "SubcategoryPanel";
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel, _currentDetail.Values[0], ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardSortDirectionLabel, _currentDetail, SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";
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
			var sortProperty = ComponentProperty.Create(_currentDetail, SortingFieldPropertyName);
			if (!_fieldValue.ValueAsExpression.IsEmptyString)
			{
				// The color values are replaced, not appended, so only the current field colors
				// the plot.
				ChartDesigner.SelectedPlot.Encodings.Color.Values.ClearWithNotify();
				ChartDesigner.AddColorValueToPlot(_fieldValue.ValueAsExpression);
				var newValue = _fieldValue.ComponentProperty.GetValue();

				sortProperty.SetValue(newValue);

			}
			else
			{
				ChartDesigner.SelectedPlot.Encodings.Details.ClearWithNotify();
				ChartDesigner.SelectedPlot.Encodings.Color.Values.ClearWithNotify();
				sortProperty.SetValue(ExpressionInfo.EmptyString);
			}
		}
	}
}
