/*
 * Edits a candlestick chart's data field by giving each of its four subfields, keyed "high",
 * "low", "open" and "close", its own expression editor bound to that subfield's property named by
 * ExpressionPropertyName. The base constructor runs first, makes sure the selected plot has a data
 * value and stores it in _currentDataField, which this constructor then reads. The editors sit in
 * a two-by-two grid that is rebuilt on every resize. ApplyProperties clears the plot's values when
 * every subfield expression is left empty.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Linq;
using DesignExpr = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DesignExpressionCollection;
using DesignDict = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DesignDictionaryCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardDataFieldCandleStickEditor : ChartWizardDataFieldEditorBase
	{
		public ChartWizardDataFieldCandleStickEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
			: base(serviceProvider, chartDesigner)
		{
			AccessibleName = "DataFieldCandleStickPanel";
			// If any of the four keys is absent, construction stops here: no editors are created
			// or added to Controls, and ArrangeItems only lays out when _highFieldName is set.
			if (!_currentDataField.Subfields.Any(g => g.Key == "high")) return;
			if (!_currentDataField.Subfields.Any(h => h.Key == "low")) return;
			if (!_currentDataField.Subfields.Any(i => i.Key == "open")) return;
			if (!_currentDataField.Subfields.Any(j => j.Key == "close")) return;

			// First cannot throw here because the checks above found each key, and binding the
			// editor to the subfield's expression property means edits land directly on that
			// subfield.
			var highExp = ComponentProperty.Create(_currentDataField.Subfields.First(k => k.Key == "high"), ExpressionPropertyName);
			_highFieldName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldHighLabel, highExp);
			_highFieldName.AccessibleName = "HighNamePanel";

			var lowExp = ComponentProperty.Create(_currentDataField.Subfields.First(l => l.Key == "low"), ExpressionPropertyName);
			_lowFieldName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLowLabel, lowExp);
			_lowFieldName.AccessibleName = "LowNamePanel";

			var openExp = ComponentProperty.Create(_currentDataField.Subfields.First(m => m.Key == "open"), ExpressionPropertyName);
			_openFieldName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldOpenLabel, openExp);
			_openFieldName.AccessibleName = "OpenNamePanel";

			var closeExp = ComponentProperty.Create(_currentDataField.Subfields.First(n => n.Key == "close"), ExpressionPropertyName);
			_closeFieldName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldCloseLabel, closeExp);
			_closeFieldName.AccessibleName = "CloseNamePanel";

			this.Controls.Add(_highFieldName);
			this.Controls.Add(_lowFieldName);
			this.Controls.Add(_openFieldName);
			this.Controls.Add(_closeFieldName);
			// Runs only after all four editors exist, since the layout positions them relative to
			// one another.
			ArrangeItems();
		}

		public override void ApplyProperties()
		{
			// All is also true for a data field with no subfields, so in that case the values are
			// cleared as well.
			if (_currentDataField.Subfields.All(a => a.Expression == ExpressionInfo.EmptyString))
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
		}

		/// <summary>
		/// Puts high and low side by side on the first row and open and close beneath them, each
		/// column half the width less half the gutter; for example, a Width of 300 and a gutter of
		/// 10 give columns of 145, with the right column starting at 155.
		/// </summary>
		private void ArrangeItems()
		{
			if (_highFieldName != null)
			{
				int gutter = LayoutUtils.GetGutter(ControlRendering, _highFieldName, _lowFieldName);
				int columnWidth = this.Width / 2 - gutter / 2;

				_highFieldName.Top = 0;
				_highFieldName.Width = columnWidth;
				_highFieldName.Height = _highFieldName.GetDesiredSize(this.Size).Height;

				_lowFieldName.Top = _highFieldName.Top;
				_lowFieldName.Left = columnWidth + gutter;
				_lowFieldName.Width = columnWidth;
				_lowFieldName.Height = _lowFieldName.GetDesiredSize(this.Size).Height;

				_openFieldName.Top = _highFieldName.Bottom;
				_openFieldName.Width = columnWidth;
				_openFieldName.Height = _openFieldName.GetDesiredSize(this.Size).Height;

				_closeFieldName.Top = _openFieldName.Top;
				_closeFieldName.Left = _lowFieldName.Left;
				_closeFieldName.Width = columnWidth;
				_closeFieldName.Height = _closeFieldName.GetDesiredSize(this.Size).Height;

				// The panel height follows the left editor of the second row, because each right
				// editor shares its row's top with the left one.
				this.Height = _openFieldName.Bottom;
			}
		}

		/// <summary>
		/// Column widths come from Width, so the grid is recomputed on every size change.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}
}
