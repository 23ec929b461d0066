/*
 * Edits a scatter data field through X and Y expression editors bound to the first two items of
 * the current field's value list, padding that list to two items first. The two editors share the
 * panel width around a gutter, and they are laid out again on every resize. ApplyProperties clears
 * the selected plot's value encodings when every expression in the first value is empty. When the
 * first value holds at least two items, it also renames the X and Y axes tied to the selected
 * plot. An axis is renamed only while its title is still the default "Category" or "Value", and it
 * takes the display name of the bound field.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartWizardDataFieldScatterEditor : ChartWizardDataFieldEditorBase
	{
		public ChartWizardDataFieldScatterEditor(IServiceProvider provider, DvChartDesigner chartDesigner)
			: base(provider, chartDesigner)
		{
			AccessibleName = "DataFieldScatterPanel";

			// This loop guarantees that indices 0 and 1 below exist; a list that already has two
			// or more items is left unchanged, including any extra items.
			while (_currentDataField.Value.Count < 2)
			{
				_currentDataField.Value.AddNew();
			}

			ComponentProperty xExpressionProperty = ComponentProperty.Create(_currentDataField.Value[0], ExpressionPropertyName);
			_xFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldXLabel, xExpressionProperty);
			_xFieldName.AccessibleName = "XNamePanel";

			ComponentProperty yExpressionProperty = ComponentProperty.Create(_currentDataField.Value[1], ExpressionPropertyName);
			_yFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldYLabel, yExpressionProperty);
			_yFieldName.AccessibleName = "YNamePanel";

			Controls.Add(_xFieldName);
			Controls.Add(_yFieldName);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			if (_xFieldName != null)
			{
				var gutter = LayoutUtils.GetGutter(ControlRendering, _xFieldName, _yFieldName);
				// Worked example: Width 301 and gutter 9 give 150 - 4 = 146 for each half, so the
				// Y editor starts at 146 + 9 = 155.
				var desiredHalfWidth = Width / 2 - gutter / 2;

				_xFieldName.Top = 0;
				_xFieldName.Width = desiredHalfWidth;
				_xFieldName.Height = _xFieldName.GetDesiredSize(Size).Height;

				_yFieldName.Top = _xFieldName.Top;
				_yFieldName.Left = desiredHalfWidth + gutter;
				_yFieldName.Width = desiredHalfWidth;
				_yFieldName.Height = _yFieldName.GetDesiredSize(Size).Height;

				Height = _xFieldName.Bottom;
			}
		}

		public override void ApplyProperties()
		{
			// All is true for an empty list, so a first value with no items also clears the
			// encodings.
			if (Values.FirstOrDefault().Value.All(a => a.Expression == ExpressionInfo.EmptyString))
			{
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}
			// Axis titles are renamed only when the first value holds the two items that the X and
			// Y editors bind to.
			if (Values.Count > 0)
			{
				var firstValue = Values[0];
				if (firstValue.Value.Count > 1)
				{
					var xValue = firstValue.Value[0];
					var yValue = firstValue.Value[1];
					var xName = xValue.Component.Value.GetDisplayName();
					var yName = yValue.Component.Value.GetDisplayName();
					// The axis must be an X axis that lists the selected plot's name, and its
					// title is replaced only while it still equals "Category", so a title the user
					// has already changed is kept.
					var xAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.X && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					if (xAxis != null && xAxis.Title == ExpressionInfo.FromString("Category"))
					{
						xAxis.Title = ExpressionInfo.FromString(xName);
					}
					// Same rule for the Y axis, whose title must still equal "Value" before it
					// takes the Y field's display name.
					var yAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					if (yAxis != null && yAxis.Title == ExpressionInfo.FromString("Value"))
					{
						yAxis.Title = ExpressionInfo.FromString(yName);
					}
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
