/*
 * Wraps the action of one encoding of the selected plot in a DesignAction and shows it in an
 * ActionEditor, which becomes the page's only control. A legend type other than colour, shape or
 * size makes construction throw NotImplementedException.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Page that edits the interactive action of the plot's colour, shape or size encoding, picked
    /// by the legend type passed in.
    /// </summary>
    internal 
    class ChartPlotEncodingActionPage : ChartPageBase
    {
        private LegendType _type;

        public ChartPlotEncodingActionPage(DvChartDesigner designer, LegendType type) : base(designer, "PlotEncodingAction_Panel")
        {
            // _type must be set before InitializeComponent runs, because the switch there reads it
            // to choose the encoding.
            _type = type;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Plot plot = ChartDesigner.SelectedPlot.Component;
            Action action;
            switch (_type)
            {
                case LegendType.Color:
                    action = plot.Encodings.Color.Action;
                    break;
                case LegendType.Shape:
                    action = plot.Encodings.Shape.Action;
                    break;
                case LegendType.Size:
                    action = plot.Encodings.Size.Action;
                    break;
                default:
                    throw new NotImplementedException();
            }

            var actionEditor = new ActionEditor(this.ServiceProvider, new DesignAction(this.Chart, action), false);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(actionEditor);
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.DvChartPlotEncodingActionContext; } }
    }
}
