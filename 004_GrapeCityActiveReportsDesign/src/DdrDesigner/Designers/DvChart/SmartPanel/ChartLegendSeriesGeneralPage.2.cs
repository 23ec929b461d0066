/*
 * Builds the general page of one legend series, with Mode, Field and action editors. The action
 * editor is bound to the Action of the plot's color, shape or size series that matches the legend
 * type; any other type throws NotImplementedException. Maps plots get no Field editor, and Field
 * is enabled only while Mode is UseValueField.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartLegendSeriesGeneralPage : ChartPageBase
    {
        public ChartLegendSeriesGeneralPage(DvChartDesigner chartDesigner, LegendSeriesDesigner legend, bool isChartLibrary)
            : base(chartDesigner, false, "LegendSeries_Panel")
        {
            // Stored because ModeValueChanged reads the current mode from it later.
            _legend = legend;

            InitializeComponent(legend, isChartLibrary);
        }

        private void InitializeComponent(LegendSeriesDesigner legend, bool isChartLibrary)
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                Text = DvChartSmartPanel.LegendSeriesTitle
            };

            var legendField = ComponentProperty.Create(legend, "Field");
            _Field = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LegendSeriesField, legendField);

            var legendMode = ComponentProperty.Create(legend, "Mode");
            _legendMode = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                DvChartSmartPanel.LegendMode,
                legendMode);
            _legendMode.ValueChanged += ModeValueChanged;

            var plotSeries = ChartDesigner.SelectedPlot.Component;
            Action action;
            switch (_legend.LegendType)
            {
                case LegendType.Color:
                    action = ((LegendSeries)plotSeries.ColorSeries).Action;
                    break;
                case LegendType.Shape:
                    action = ((LegendSeries)plotSeries.ShapeSeries).Action;
                    break;
                case LegendType.Size:
                    action = ((LegendSeries)plotSeries.SizeSeries).Action;
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            var actionValue = new DesignAction(Chart, action);
            _actionEditor = new ActionEditor(ServiceProvider, actionValue, false);

            List<Control> list;

            if (ChartDesigner.SelectedPlot.Component.Type == PlotType.Maps)
            {
                list = new List<Control> { _headingLabel, _legendMode, _actionEditor };
            }
            else
            {
                list = new List<Control> { _headingLabel, _legendMode, _Field, _actionEditor };
            }
            if (_legend.Mode != LegendMode.UseValueField || _legend.Mode == LegendMode.Auto)
            {
                _Field.Enabled = false;
            }
            if (isChartLibrary)
            {
                list.Remove(_headingLabel);
            }
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, list.ToArray()));
            }
        }

        private void ModeValueChanged(object sender, System.EventArgs e)
        {
            // Maps plots never show the Field editor, so mode changes need no toggling there.
            if (ChartDesigner.SelectedPlot.Component.Type == PlotType.Maps)
            {
                return;
            }

            using (new SuspendLayoutTransaction(this))
            {
                if (_legend.Mode == LegendMode.UseValueField)
                {
                    _Field.Enabled = true;
                }
                else
                {
                    _Field.Enabled = false;
                }
            }
        }
        public override System.Guid UserContext => Win.Internal.SmartPanelContexts.DvChartLegendAppearanceContext;
    }
}
