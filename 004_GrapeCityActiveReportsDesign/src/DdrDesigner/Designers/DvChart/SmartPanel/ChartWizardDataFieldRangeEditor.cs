/*
 * Builds a wizard panel that edits a range data field through two expression editors placed side
 * by side, one bound to the subfield keyed "lower" and one to the subfield keyed "upper". The
 * editors exist only when both subfields are present; otherwise the panel has no children and
 * ArrangeItems does nothing. ArrangeItems runs once after construction and again on every resize.
 * ApplyProperties clears the selected plot's value encodings when every subfield expression is
 * empty.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartWizardDataFieldRangeEditor : ChartWizardDataFieldEditorBase
	{
		public ChartWizardDataFieldRangeEditor(IServiceProvider provider, DvChartDesigner chartDesigner)
			: base(provider, chartDesigner)
		{
			AccessibleName = "DataFieldGanttPanel";

			// Both keys must be present, because the First calls below throw when no subfield
			// matches; if either is missing, _startFieldName stays null, which is what
			// ArrangeItems checks for.
			if (_currentDataField.Subfields.Any(e => e.Key == "lower"))
			{
				if (_currentDataField.Subfields.Any(f => f.Key == "upper"))
				{
					var startExpressionProperty = ComponentProperty.Create(_currentDataField.Subfields.First(g => g.Key == "lower"), ExpressionPropertyName);
					_startFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartLabel, startExpressionProperty);
					_startFieldName.AccessibleName = "LowerNamePanel";

					var endExpressionProperty = ComponentProperty.Create(_currentDataField.Subfields.First(h => h.Key == "upper"), ExpressionPropertyName);
					_endFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndLabel, endExpressionProperty);
					_endFieldName.AccessibleName = "UpperNamePanel";

					Controls.Add(_startFieldName);
					Controls.Add(_endFieldName);
					ArrangeItems();
				}
			}
		}

		public override void ApplyProperties()
		{
			// All is also true for an empty subfield list, so a field with no subfields clears the
			// encodings as well.
			if (_currentDataField.Subfields.All(a => a.Expression == ExpressionInfo.EmptyString))
			{
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}
		}

		private void ArrangeItems()
		{
			if (_startFieldName != null)
			{
				var gutter = LayoutUtils.GetGutter(ControlRendering, _startFieldName, _endFieldName);
				// Integer division splits the width around the gutter; for example, Width 300 and
				// gutter 10 give each editor a width of 145, with the end editor starting at 155.
				var desiredHalfWidth = Width / 2 - gutter / 2;

				_startFieldName.Top = 0;
				_startFieldName.Width = desiredHalfWidth;
				_startFieldName.Height = _startFieldName.GetDesiredSize(Size).Height;

				_endFieldName.Top = _startFieldName.Top;
				_endFieldName.Left = desiredHalfWidth + gutter;
				_endFieldName.Width = desiredHalfWidth;
				_endFieldName.Height = _endFieldName.GetDesiredSize(Size).Height;

				// Both editors share the same Top, so the panel height follows the start editor
				// alone.
				Height = _startFieldName.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
