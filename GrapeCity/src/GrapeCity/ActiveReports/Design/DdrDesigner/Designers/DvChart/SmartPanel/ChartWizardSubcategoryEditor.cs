/*
 * Edits the subcategory of the chart's selected plot through its first detail encoding, adding an
 * empty detail when the plot has none. Two editors are built, one on the expression of the
 * detail's first value and one on the detail's sort direction, and they are placed after the base
 * class's label. ApplyProperties turns a non-empty field into the plot's only colour value and
 * copies it into the detail's sorting field.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardSubcategoryEditor : ChartWizardCategoryEditorBase
	{
		protected DetailEncodingDesigner _currentDetail;
		protected DetailEncodingCollection _details;

		public ChartWizardSubcategoryEditor(IServiceProvider a, DvChartDesigner b, string c)
		 : base(a, b, c)
		{
			_details = b?.SelectedPlot?.Encodings?.Details;
			if (_details.Count == 0)
			{
				b.AddDetailsToPlot(ExpressionInfo.EmptyString);
			}

			// Only the first detail is edited; any others are left as they are.
			_currentDetail = _details[0];
			InitializeComponent();
		}

		protected virtual void InitializeComponent()
		{
			AccessibleName = "SubcategoryPanel";
			_fieldValue = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(
				ServiceProvider,
				Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				Resources.DvChartSmartPanel.ChartWizardFieldLabel,
				_currentDetail.Values[0],
				ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_sort = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(
				ServiceProvider,
				Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				Resources.DvChartSmartPanel.ChartWizardSortDirectionLabel,
				_currentDetail,
				SortDirectionPropertyName);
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
			var p = ComponentProperty.Create(_currentDetail, SortingFieldPropertyName);
			if (!_fieldValue.ValueAsExpression.IsEmptyString)
			{
				// Clearing first makes the subcategory field the sole colour value instead of
				// adding it to earlier ones.
				ChartDesigner.SelectedPlot.Encodings.Color.Values.ClearWithNotify();
				ChartDesigner.AddColorValueToPlot(_fieldValue.ValueAsExpression);

				var v = _fieldValue.ComponentProperty.GetValue();
				p.SetValue(v);
			}
			else
			{
				// An empty field removes all details and colour values and clears the sort field,
				// so no blank subcategory or stale colour grouping is left behind.
				ChartDesigner.SelectedPlot.Encodings.Details.ClearWithNotify();
				ChartDesigner.SelectedPlot.Encodings.Color.Values.ClearWithNotify();
				p.SetValue(ExpressionInfo.EmptyString);
			}
		}
	}
}
