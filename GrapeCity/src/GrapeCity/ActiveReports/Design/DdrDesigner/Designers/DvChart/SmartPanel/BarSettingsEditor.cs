/*
 * Builds the bar settings section of a chart plot's smart panel. Each setting gets a labelled
 * editor bound by property name to the plot's bar configuration, except the null-display toggle,
 * which is bound to the plot configuration itself. The editors are placed in a three-column grid
 * inside one titled category, and the grid gets a third row only for chart types that offer the
 * null toggle.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed class BarSettingsEditor : DesignerActionContainer
	{
		private TypedValueEditor _bottomWidth;
		private TypedValueEditor _topWidth;
		private TypedValueEditor _neckHeight;
		private TypedValueEditor _overlap;
		private TypedValueEditor _width;
		private TypedValueEditor _showNulls;

		public BarSettingsEditor(IServiceProvider serviceProvider, PlotDesigner plotDesigner)
			: base(serviceProvider, false)
		{
			var bottomWidth = ComponentProperty.Create(plotDesigner.Config.Bar, "BottomWidth");
			_bottomWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.BottomWidthLabel, bottomWidth);
			var topWidth = ComponentProperty.Create(plotDesigner.Config.Bar, "TopWidth");
			_topWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TopWidthLabel, topWidth);
			var neckHeight = ComponentProperty.Create(plotDesigner.Config.Bar, "NeckHeight");
			_neckHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.NeckHeightLabel, neckHeight);
			var overlap = ComponentProperty.Create(plotDesigner.Config.Bar, "Overlap");
			_overlap = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlapLabel, overlap);
			var width = ComponentProperty.Create(plotDesigner.Config.Bar, "Width");
			_width = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, width);
			var showNulls = ComponentProperty.Create(plotDesigner.Config, "ShowNulls");
			_showNulls = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ShowNullsLabel, showNulls);

			// Visibility sets the grid's row count below, so it must be decided before the array
			// is sized. Column, Bar, Gantt, Radar and Polar charts show the toggle, and every
			// other plot type leaves it hidden.
			_showNulls.Visible =
				plotDesigner.Component.PlotChartType == PlotChartType.Column ||
				plotDesigner.Component.PlotChartType == PlotChartType.Bar ||
				plotDesigner.Component.PlotChartType == PlotChartType.Gantt ||
				plotDesigner.Component.PlotChartType == PlotChartType.Radar ||
				plotDesigner.Component.PlotChartType == PlotChartType.Polar;

			// Rows by three columns: row 0 holds bottom width, top width and neck height. Row 1
			// holds width and overlap, with its third cell left null. Row 2 exists only for the
			// null toggle.
			var controls = new Control[_showNulls.Visible ? 3 : 2, 3];
			controls[0, 0] = _bottomWidth;
			controls[0, 1] = _topWidth;
			controls[0, 2] = _neckHeight;
			controls[1, 0] = _width;
			controls[1, 1] = _overlap;
			if (_showNulls.Visible)
				controls[2, 0] = _showNulls;

			var category = Category(DvChartSmartPanel.BarSettingsGroupLabel, Grid(controls, true));

			Controls.Add(category);
		}
	}
}
