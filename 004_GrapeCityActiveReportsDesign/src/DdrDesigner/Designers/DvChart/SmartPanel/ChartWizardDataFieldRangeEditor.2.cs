/*
 * An editor for a range data field with lower and upper subfields of _currentDataField, shown as
 * start and end expression editors side by side. The editors exist only when both keys are
 * present; otherwise the panel stays empty. ApplyProperties clears all values of the selected plot
 * when every subfield expression is empty.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	// Range analog (data field editor)
	internal class ChartWizardDataFieldRangeEditor : ChartWizardDataFieldEditorBase
	{
		/// <summary>
		/// Both stay null unless the lower and upper subfields both exist; ArrangeItems checks only
		/// _startFieldName.
		/// </summary>
		private TypedValueEditor _startFieldName;
		private TypedValueEditor _endFieldName;

		public ChartWizardDataFieldRangeEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
		{
			AccessibleName = "DataFieldGanttPanel";
			// due to problems with serializing/deserializing dictionary of expressions, I replace it with subfields list, so data can be gathered
			// here.
			if (_currentDataField.Subfields.Any(e => e.Key == "lower") &&
				_currentDataField.Subfields.Any(f => f.Key == "upper"))
			{
				var fromFieldProperty = ComponentProperty.Create(_currentDataField.Subfields.First(g => g.Key == "lower"), ExpressionPropertyName);
				_startFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartLabel, fromFieldProperty);
				_startFieldName.AccessibleName = "LowerNamePanel";
				var toFieldProperty = ComponentProperty.Create(_currentDataField.Subfields.First(h => h.Key == "upper"), ExpressionPropertyName);
				_endFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndLabel, toFieldProperty);
				_endFieldName.AccessibleName = "UpperNamePanel";

				Controls.Add(_startFieldName);
				Controls.Add(_endFieldName);
				ArrangeItems();
			}
		}

		public override void ApplyProperties()
		{
			// All is true for an empty Subfields list, so a field without subfields also clears
			// the plot's values.
			if (_currentDataField.Subfields.All(a => a.Expression == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString))
			{
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}
		}

		private void ArrangeItems()
		{
			if (_startFieldName != null)
			{
				// Both editors share one row, each half the width less half the gutter. For Width
				// 300 and gutter 10, start covers 0–145 and end starts at 155.
				var controlGutter = LayoutUtils.GetGutter(ControlRendering, _startFieldName, _endFieldName);
				var midwayHorizontalBoundary = (Width / 2) - (controlGutter / 2);

				_startFieldName.Top = 0;
				_startFieldName.Width = midwayHorizontalBoundary;
				_startFieldName.Height = _startFieldName.GetDesiredSize(Size).Height;

				_endFieldName.Top = _startFieldName.Top;
				_endFieldName.Left = midwayHorizontalBoundary + controlGutter;
				_endFieldName.Width = midwayHorizontalBoundary;
				_endFieldName.Height = _endFieldName.GetDesiredSize(Size).Height;
				
				// With a single row, the start editor's bottom sets the panel height.
				Height = _startFieldName.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Re-arranges on every resize so both halves follow the new Width.
			ArrangeItems();
		}
	}
}
