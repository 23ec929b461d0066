/*
 * Shows two side-by-side expression editors for a scatter plot's first value encoding, binding the
 * first entry as X and the second as Y, each through the entry's Expression property. The
 * constructor pads the entry list to two items before binding, and ArrangeItems lays the pair out
 * again on every resize. ApplyProperties writes the result back: it clears the plot's value
 * encodings when every expression is empty, and copies the field display names into axis titles
 * that still hold their default text.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Panel to edit Scatter chart DataField properties (X and Y plot fields).
	/// </summary>
	internal class ChartWizardDataFieldScatterEditor : ChartWizardDataFieldEditorBase
	{
		private TypedValueEditor _xFieldName;
		private TypedValueEditor _yFieldName;

		public ChartWizardDataFieldScatterEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
		{
			AccessibleName = "DataFieldScatterPanel";
			// Padding to two entries makes indexes 0 and 1 exist for the bindings below; any
			// entries beyond two are left as they are.
			while (this._currentDataField.Value.Count < 2)
			{
				this._currentDataField.Value.AddNew();
			}

			var xProperty = ComponentProperty.Create(this._currentDataField.Value[0], ExpressionPropertyName);
			this._xFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldXLabel, xProperty);
			_xFieldName.AccessibleName = "XNamePanel";

			var yProperty = ComponentProperty.Create(this._currentDataField.Value[1], ExpressionPropertyName);
			this._yFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldYLabel, yProperty);
			_yFieldName.AccessibleName = "YNamePanel";

			this.Controls.Add(this._xFieldName);
			this.Controls.Add(this._yFieldName);

			this.ArrangeItems();
		}

		private void ArrangeItems()
		{
			// Guards against a resize that arrives before the constructor has created the editors.
			if (this._xFieldName != null)
			{
				var gutter = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGutter(this.ControlRendering, this._xFieldName, this._yFieldName);
				// Each editor gets half the width less half the gutter, so with Width 300 and
				// gutter 10 both are 145 wide and the Y editor starts at 155.
				var halfWidth = ((this.Width / 2)) - (gutter / 2);
				this._xFieldName.Top = 0;
				this._xFieldName.Width = halfWidth;
				this._xFieldName.Height = this._xFieldName.GetDesiredSize(this.Size).Height;
				this._yFieldName.Top = this._xFieldName.Top;
				this._yFieldName.Left = halfWidth + gutter;
				this._yFieldName.Width = halfWidth;
				this._yFieldName.Height = this._yFieldName.GetDesiredSize(this.Size).Height;
				// Both editors share the same top, so the X editor's bottom sets the panel's
				// height.
				this.Height = this._xFieldName.Bottom;
			}
		}

		public override void ApplyProperties()
		{
			// When every field expression is empty the plot's value encodings are cleared; an
			// empty Values has no first entry to read.
			if (Values.Count > 0 && Values.FirstOrDefault().Value.All(a => a.Expression == ExpressionInfo.EmptyString))
			{
				this.ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}

			if (Values.Count > 0)
			{
				// Entry 0 of the first encoding feeds the X axis title and entry 1 the Y axis
				// title, matching the editors built in the constructor.
				var valEncoding = Values[0];
				if (valEncoding.Value.Count > 1)
				{
					var category = valEncoding.Value[0];
					var value = valEncoding.Value[1];

					var xName = category.Component.Value.GetDisplayName();
					var yName = value.Component.Value.GetDisplayName();

					var xAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.XAxis && a.Plots.Contains(this.ChartDesigner.SelectedPlot.Name));
					// The title is replaced only while it still equals the default "Category", so
					// a title the user typed is kept.
					if (xAxis != null && xAxis.Title == (ExpressionInfo)"Category")
					{
						xAxis.Title = ExpressionInfo.FromString(xName);
					}

					var yAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.YAxis && a.Plots.Contains(this.ChartDesigner.SelectedPlot.Name));
					if (yAxis != null && yAxis.Title == (ExpressionInfo)"Value")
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
