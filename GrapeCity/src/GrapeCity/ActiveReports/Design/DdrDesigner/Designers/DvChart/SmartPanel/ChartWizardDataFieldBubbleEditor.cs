/*
 * Edits the three inputs of a bubble plot in the chart wizard: X, Y and size, each an expression
 * editor in one row of equal columns. The editors bind to Value[0], Value[1] and the first size
 * value. To make those exist, the constructor pads the data field's value list to two entries and
 * gives the size encoding an empty-string placeholder when it has no value. ApplyProperties
 * removes any placeholders left empty and copies the X and Y display names into axis titles that
 * still carry their default text.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	internal class ChartWizardDataFieldBubbleEditor : ChartWizardDataFieldEditorBase
	{
		private TypedValueEditor _xFieldName;
		private TypedValueEditor _yFieldName;
		private TypedValueEditor _sizeFieldName;
		private AggregateEncodingDesigner _currentSize;

		public ChartWizardDataFieldBubbleEditor(IServiceProvider serviceProvider, DvChartDesigner designer)
			: base(serviceProvider, designer)
		{
			AccessibleName = "DataFieldBubblePanel";
			// Value[0] becomes the X expression and Value[1] the Y expression, so at least two
			// entries are needed before the indexers below run.
			while (_currentDataField.Value.Count < 2)
				_currentDataField.Value.AddNew();

			_currentSize = ChartDesigner.SelectedPlot.Encodings.Size;

			// A missing encoding or value list counts as zero values here.
			if ((ChartDesigner.SelectedPlot.Encodings?.Size?.Values?.Count ?? 0) == 0)
				ChartDesigner.AddSizeValueToPlot(ExpressionInfo.EmptyString);

			var xProperty = ComponentProperty.Create(_currentDataField.Value[0], ExpressionPropertyName);
			_xFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldXLabel, xProperty);
			_xFieldName.AccessibleName = "XNamePanel";

			var yProperty = ComponentProperty.Create(_currentDataField.Value[1], ExpressionPropertyName); ;
			_yFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldYLabel, yProperty);
			_yFieldName.AccessibleName = "YNamePanel";

			var sizeProperty = ComponentProperty.Create(_currentSize.Values[0], ExpressionPropertyName); ;
			_sizeFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldSizeLabel, sizeProperty);
			_sizeFieldName.AccessibleName = "SizeNamePanel";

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
				// Example: Width 300 and gutter 9 give columns 97 wide at left 0, 100 and 200.
				// Each gap is gutter / 3, the row ends at 297, and integer division drops
				// remainders.
				var widthItem = Width / 3 - gutter / 3;

				_xFieldName.Top = 0;
				_xFieldName.Width = widthItem;
				// Each height comes from the editor's desired size for the panel's current size,
				// and the panel's own height follows the X editor.
				_xFieldName.Height = _xFieldName.GetDesiredSize(Size).Height;

				_yFieldName.Top = _xFieldName.Top;
				_yFieldName.Left = widthItem + gutter / 3;
				_yFieldName.Width = widthItem;
				_yFieldName.Height = _yFieldName.GetDesiredSize(Size).Height;

				_sizeFieldName.Top = _xFieldName.Top;
				_sizeFieldName.Left = 2 * widthItem + 2 * (gutter / 3);
				_sizeFieldName.Width = widthItem;
				_sizeFieldName.Height = _sizeFieldName.GetDesiredSize(Size).Height;

				Height = _xFieldName.Bottom;
			}
		}

		public override void ApplyProperties()
		{
			// Here's a little hack to mimic ApplyProperties behavior as in DataFieldEditor.
			// DataFieldEditor handles Aggregate encodings' Value property changing,
			// but Bubble uses another approach for treating values.

			// 'nuke' Size encoding if the value is empty string (added by default)
			var expression = ChartDesigner.SelectedPlot.Encodings?.Size?.Values.FirstOrDefault()?.Expression;
			// Only the placeholder expression triggers the clear, so a size value the user entered
			// stays.
			if (expression == ExpressionInfo.EmptyString)
				ChartDesigner.SelectedPlot.Encodings.Size.Values.ClearWithNotify();
			// 'nuke' Values encoding if ALL values are empty
			if (Values.Count > 0 && Values.FirstOrDefault().Value.All(a => a.Expression == ExpressionInfo.EmptyString))
			{
				// This runs only when every entry of the first Values item is still empty. A
				// single non-empty X or Y keeps all entries.
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}

			// Common logic : Use the first 2 enodings of Value as Axes titles:
			if (Values.Count > 0)
			{
				var value2 = Values[0];
				// Titles need both an X and a Y entry, and with fewer this step is skipped.
				if (value2.Value.Count > 1)
				{
					var xValue = value2.Value[0];
					var yValue = value2.Value[1];
					var xDisplayName = xValue.Component.Value.GetDisplayName();
					var yDisplayName = yValue.Component.Value.GetDisplayName();

					var axis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.X
						 && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					// Each title is replaced only while it holds its default text, "Category" for
					// X and "Value" for Y, so titles the user entered are kept.
					if (axis != null && axis.Title == "Category")
						axis.Title = ExpressionInfo.FromString(xDisplayName);

					var axis2 = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y
						 && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					if (axis2 != null && axis2.Title == "Value")
						axis2.Title = ExpressionInfo.FromString(yDisplayName);
				}
			}

		}

		/// <summary>
		/// Reflows contained controls when size changed.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The column widths are derived from Width, so the editors are rearranged after the
			// base resize handling.
			ArrangeItems();
		}
	}
}
