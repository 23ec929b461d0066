/*
 * A bubble-chart data panel shows three editors in one row, for the X, Y and size expressions. The
 * constructor pads the first data field's value list to two entries, X at index 0 and Y at index
 * 1. It also makes sure the size encoding has one value, so each editor can bind to a fixed index.
 * ApplyProperties drops placeholder size or data values that are still empty and retitles default
 * axes from the X and Y display names. The row is re-laid out on every resize.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Property;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardDataFieldBubbleEditor : ChartWizardDataFieldEditorBase
	{
		public ChartWizardDataFieldBubbleEditor(IServiceProvider serviceProvider, DvChartDesigner designer) : base(serviceProvider, designer)
		{
			AccessibleName = "DataFieldBubblePanel";
			// X binds to index 0 and Y to index 1, so entries are added until both exist; a list
			// that already has two or more is left as is.
			while (_currentDataField.Value.Count < 2)
			{
				_currentDataField.Value.AddNew();
			}

			_currentSize = ChartDesigner.SelectedPlot.Encodings.Size;
			//if there's no designer for size - add it
			if ((ChartDesigner.SelectedPlot.Encodings?.Size?.Values?.Count ?? 0) == 0) ChartDesigner.AddSizeValueToPlot(ExpressionInfo.EmptyString);

			var xPath = ComponentProperty.Create(_currentDataField.Value[0], ExpressionPropertyName);
			_xFieldName = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldXLabel,
				xPath);
			_xFieldName.AccessibleName = "XNamePanel";
			var yPath = ComponentProperty.Create(_currentDataField.Value[1], ExpressionPropertyName);
			_yFieldName = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldYLabel,
				yPath);
			_yFieldName.AccessibleName = "YNamePanel";
			var sizePath = ComponentProperty.Create(_currentSize.Values[0], ExpressionPropertyName);
			_sizeFieldName = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldSizeLabel,
				sizePath);
			_sizeFieldName.AccessibleName = "SizeNamePanel";

			// The editors are added in X, Y, size order while layout is suspended, and
			// ArrangeItems then places them.
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_xFieldName);
				Controls.Add(_yFieldName);
				Controls.Add(_sizeFieldName);
			}

			ArrangeItems();
		}

		private void ArrangeItems()
		{
			if (_xFieldName != null)
			{
				var gutter = LayoutUtils.GetGutter(ControlRendering, _xFieldName, _yFieldName);

				// Example with Width 600 and gutter 12: gutter/3 is 4, so each column is 200 - 4 =
				// 196 wide. Y starts at 196 + 4 = 200, and size starts at 392 + 8 = 400 and ends
				// at 596.
				var columnWidth = Width / 3 - (gutter / 3);

				_xFieldName.Top = 0;
				_xFieldName.Width = columnWidth;
				// Each editor's height comes from GetDesiredSize against the panel's current size,
				// and the row height follows the X editor.
				_xFieldName.Height = _xFieldName.GetDesiredSize(Size).Height;

				_yFieldName.Top = _xFieldName.Top;
				_yFieldName.Left = columnWidth + gutter / 3;
				_yFieldName.Width = columnWidth;
				_yFieldName.Height = _yFieldName.GetDesiredSize(Size).Height;

				_sizeFieldName.Top = _xFieldName.Top;
				_sizeFieldName.Left = 2 * columnWidth + 2 * (gutter / 3);
				_sizeFieldName.Width = columnWidth;
				_sizeFieldName.Height = _sizeFieldName.GetDesiredSize(Size).Height;

				Height = _xFieldName.Bottom;
			}
		}
		public override void ApplyProperties()
		{
			// A size value still holding the placeholder empty string is removed, so no size
			// encoding is saved for an unfilled size field.
			if (ChartDesigner.SelectedPlot.Encodings?.Size?.Values.FirstOrDefault().Expression == ExpressionInfo.EmptyString)
			{
				ChartDesigner.SelectedPlot.Encodings.Size.Values.ClearWithNotify();
			}
			// When every expression in the first data field, both X and Y, is still empty, all
			// value encodings of the plot are cleared.
			if (Values.FirstOrDefault().Value.All(e => e.Expression == ExpressionInfo.EmptyString))
			{
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}
			//div hard-codes axis titles, we need to change it if category name/value name is changed
			if (Values.Count > 0)
			{
				var firstValue = this.Values[0];
				// Both entries are needed. X's display name replaces a category axis title still
				// equal to "Category", and Y's display name replaces a value axis title still
				// equal to "Value". Only axes bound to the selected plot are touched, and edited
				// titles are kept.
				if (firstValue.Value.Count > 1)
				{
					var cat = firstValue.Value[0];
					var val = firstValue.Value[1];
					var needToRenameCategoryAxix =
						cat.Component.Value.GetDisplayName();
					var needToRenameValueAxix =
						val.Component.Value.GetDisplayName();
					var categoryAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == PageReportModel.DV.AxisType.Category && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					if (categoryAxis != null && categoryAxis.Title == "Category")
					{
						categoryAxis.Title = ExpressionInfo.FromString(needToRenameCategoryAxix);
					}
					var valueAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == PageReportModel.DV.AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					if (valueAxis != null && valueAxis.Title == "Value")
					{
						valueAxis.Title = ExpressionInfo.FromString(needToRenameValueAxix);
					}
				}
			}
		}

		protected override void OnResize(EventArgs args)
		{
			base.OnResize(args);

			ArrangeItems();
		}
	}
}
