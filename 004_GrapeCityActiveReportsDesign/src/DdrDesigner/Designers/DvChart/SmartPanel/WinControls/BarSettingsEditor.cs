/*
 * Builds the bar settings group for a plot's smart panel, with editors bound to BottomWidth,
 * TopWidth, NeckHeight, Overlap and Width on the bar config and to ShowNulls on the plot config.
 * The editors are arranged in a grid placed under a category heading.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel.WinControls
{
    internal sealed partial class BarSettingsEditor : DesignerActionContainer
    {
        /// <summary>
        ///  Creates a new instance of the editor.
        /// </summary>
        public BarSettingsEditor(IServiceProvider serviceProvider, PlotDesigner component) : base(serviceProvider, false)
        {
            var bottomWidthProp = ComponentProperty.Create(component.Config.Bar, "BottomWidth");
            _bottomWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.BottomWidthLabel, bottomWidthProp);
            var topWidthProp = ComponentProperty.Create(component.Config.Bar, "TopWidth");
            _topWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TopWidthLabel, topWidthProp);
            var neckHeightProp = ComponentProperty.Create(component.Config.Bar, "NeckHeight");
            _neckHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.NeckHeightLabel, neckHeightProp);
            var overlapProp = ComponentProperty.Create(component.Config.Bar, "Overlap");
            _overlap = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlapLabel, overlapProp);
            var widthProp = ComponentProperty.Create(component.Config.Bar, "Width");
            _width = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, widthProp);
            var showNullsProp = ComponentProperty.Create(component.Config, "ShowNulls");
            // ShowNulls is shown only for column, bar, histogram, Pareto and Gantt plots, and that
            // flag also decides the grid's row count below.
            _showNulls = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ShowNullsLabel, showNullsProp) { Visible = component.Component.PlotChartType == PlotChartType.ColumnChart || component.Component.PlotChartType == PlotChartType.BarChart || component.Component.PlotChartType == PlotChartType.HistogramChart || component.Component.PlotChartType == PlotChartType.ParetoChart || component.Component.PlotChartType == PlotChartType.GanttChart };

            // The grid gets a third row only when ShowNulls is visible: a bar chart gets 3 rows of
            // 3 cells and a line chart gets 2 rows of 3. Unassigned cells stay null, namely row 1
            // column 2 and, when present, row 2 columns 1 and 2.
            Control[,] controls = new Control[(_showNulls.Visible ? 3 : 2), 3];
            controls[0, 0] = _bottomWidth;
            controls[0, 1] = _topWidth;
            controls[0, 2] = _neckHeight;
            controls[1, 0] = _width;
            controls[1, 1] = _overlap;

            if (_showNulls.Visible)
            {
                controls[2, 0] = _showNulls;
            }
            Control group;
            // The whole grid is wrapped in one category headed by the bar settings label, and that
            // single group is the only control added to the container.
            group = Category(DvChartSmartPanel.BarSettingsGroupLabel, Grid(controls, true));

            this.Controls.Add(group);
        }
    }
}
