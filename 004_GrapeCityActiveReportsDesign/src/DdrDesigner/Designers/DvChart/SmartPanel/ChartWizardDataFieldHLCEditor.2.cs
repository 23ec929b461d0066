/*
 * An editor for a data field whose expression is split into high, low and close subfields of
 * _currentDataField. One expression editor is built per subfield, but only when all three keys are
 * present; otherwise the panel stays empty. The layout puts high and low side by side with close
 * below on the left. ApplyProperties clears all values of the selected plot when every subfield
 * expression is empty.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	// HLC analog (data field editor)
	internal class ChartWizardDataFieldHLCEditor : ChartWizardDataFieldEditorBase
	{
		/// <summary>
		/// All three stay null unless all three subfield keys exist; they are created together, so
		/// ArrangeItems checks only _highFieldName.
		/// </summary>
		private TypedValueEditor _highFieldName;
		private TypedValueEditor _lowFieldName;
		private TypedValueEditor _closeFieldName;

		public ChartWizardDataFieldHLCEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
		{
			AccessibleName = "DataFieldHLCPanel";

			// due to problems with serializing/deserializing dictionary of expressions, I replace it with subfields list, so data can be gathered
			// here.
			if (_currentDataField.Subfields.Any(f => f.Key == "high") &&
				_currentDataField.Subfields.Any(g => g.Key == "low") &&
				_currentDataField.Subfields.Any(h => h.Key == "close"))
			{
				// Each editor binds to the property named by ExpressionPropertyName on the first
				// subfield carrying the given key.
				var highFieldProperty = ComponentProperty.Create(_currentDataField.Subfields.First(i => i.Key == "high"), ExpressionPropertyName);
				_highFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldHighLabel, highFieldProperty);
				_highFieldName.AccessibleName = "HighNamePanel";
				var lowFieldProperty = ComponentProperty.Create(_currentDataField.Subfields.First(j => j.Key == "low"), ExpressionPropertyName);
				_lowFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLowLabel, lowFieldProperty);
				_lowFieldName.AccessibleName = "LowNamePanel";
				var closeFieldProperty = ComponentProperty.Create(_currentDataField.Subfields.First(k => k.Key == "close"), ExpressionPropertyName);
				_closeFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldCloseLabel, closeFieldProperty);
				_closeFieldName.AccessibleName = "CloseNamePanel";

				Controls.Add(_highFieldName);
				Controls.Add(_lowFieldName);
				Controls.Add(_closeFieldName);
				ArrangeItems();
			}
		}

		public override void ApplyProperties()
		{
			// All is true for an empty Subfields list, so a field with no subfields also clears
			// the plot's values.
			if (_currentDataField.Subfields.All(a => a.Expression == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString))
			{
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}
		}

		private void ArrangeItems()
		{
			if (_highFieldName != null)
			{
				// For Width 400 and gutter 8, the boundary is 196: high covers 0–196 and low
				// starts at 204. Close takes the left column of the second row, and its Left is
				// never set here.
				var controlGutter = LayoutUtils.GetGutter(ControlRendering, _highFieldName, _lowFieldName);
				var midwayHorizontalBoundary = (Width / 2) - (controlGutter / 2);

				_highFieldName.Top = 0;
				_highFieldName.Width = midwayHorizontalBoundary;
				_highFieldName.Height = _highFieldName.GetDesiredSize(Size).Height;

				_lowFieldName.Top = _highFieldName.Top;
				_lowFieldName.Left = midwayHorizontalBoundary + controlGutter;
				_lowFieldName.Width = midwayHorizontalBoundary;
				_lowFieldName.Height = _lowFieldName.GetDesiredSize(Size).Height;

				_closeFieldName.Top = _highFieldName.Bottom;
				_closeFieldName.Width = midwayHorizontalBoundary;
				_closeFieldName.Height = _closeFieldName.GetDesiredSize(Size).Height;

				// Panel height ends at the bottom of the second row.
				Height = _closeFieldName.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Re-runs the layout on every size change so the column widths track the new Width.
			ArrangeItems();
		}
	}
}
