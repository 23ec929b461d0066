/*
 * Builds the bar-settings group of the chart smart panel: one labelled editor per bar property of
 * the plot's configuration, laid out as a two-row grid inside a titled category. Five editors bind
 * to the Bar part of the plot configuration and one binds to the configuration itself. The
 * show-nulls editor is placed in the grid only for certain plot types. All the work happens in the
 * constructor, so the panel reflects the plot type as it was when the editor was created.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Enumerable = System.Linq.Enumerable;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal sealed class BarSettingsEditor : DesignerActionContainer
    {
        TypedValueEditor _bottomWidth;
        TypedValueEditor _topWidth;
        TypedValueEditor _neckHeight;
        TypedValueEditor _overlap;
        TypedValueEditor _width;
        TypedValueEditor _showNulls;

        public BarSettingsEditor(IServiceProvider serviceProvider, PlotDesigner designer)
            : base(serviceProvider, false)
        {
            // Each ComponentProperty wraps the named property of Config.Bar so that its editor
            // reads and writes the value there. The "{0}:" format adds a trailing colon to the
            // resource label.
            ComponentProperty p = ComponentProperty.Create(designer.Config.Bar, nameof(PlotConfigBarDefinition.BottomWidth));
            _bottomWidth = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, string.Format("{0}:", Ddr.Resources.BarDesigner_BottomWidth_DisplayName), p);

            p = ComponentProperty.Create(designer.Config.Bar, nameof(PlotConfigBarDefinition.TopWidth));
            _topWidth = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, string.Format("{0}:", Ddr.Resources.BarDesigner_TopWidth_DisplayName), p);

            p = ComponentProperty.Create(designer.Config.Bar, nameof(PlotConfigBarDefinition.NeckHeight));
            _neckHeight = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, string.Format("{0}:", Ddr.Resources.BarDesigner_NeckHeight_DisplayName), p);

            p = ComponentProperty.Create(designer.Config.Bar, nameof(PlotConfigBarDefinition.Overlap));
            _overlap = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, string.Format("{0}:", Ddr.Resources.BarDesigner_Overlap_DisplayName), p);

            p = ComponentProperty.Create(designer.Config.Bar, nameof(PlotConfigBarDefinition.Width));
            _width = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, string.Format("{0}:", Ddr.Resources.BarDesigner_Width_DisplayName), p);

            // ShowNulls belongs to the plot configuration itself, not to its Bar part.
            p = ComponentProperty.Create(designer.Config, nameof(PlotConfig.ShowNulls));
            // Visibility is decided once, here, from the plot type: Gantt, or one of the types
            // cast from 0, 1, 20 and 21.
            _showNulls = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ShowNullsLabel, p) { 
                Visible = designer.Component.Type == (PlotType)0 || designer.Component.Type == (PlotType)1 || designer.Component.Type == PlotType.Gantt || designer.Component.Type == (PlotType)20 || designer.Component.Type == (PlotType)21
            };

            // Two rows of three cells. When show-nulls is hidden, its cell is null and the last
            // slot of the second row stays empty.
            var items = new Control[,] {
                { _bottomWidth, _topWidth, _neckHeight },
                { _width, _overlap, _showNulls.Visible ? _showNulls : null },
            };

            var container = Category(DvChartSmartPanel.BarSettingsGroupLabel, this.Grid(items, true));
            this.Controls.Add(container);
        }
    }
}
