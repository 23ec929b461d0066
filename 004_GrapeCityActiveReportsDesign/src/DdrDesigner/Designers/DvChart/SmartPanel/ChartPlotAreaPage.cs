/*
 * Builds the plot area page of the chart smart panel as one stacked column. The column holds a
 * heading, a border line style editor, a background fill editor and a padding editor, each bound
 * to the designer's PlotArea settings. Unlike the appearance page, it is built only once, in the
 * constructor, and is not rebuilt when the plot changes.
 */
#nullable enable
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using GrapeCity.ActiveReports.Design.VisualStyles.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using DvChart = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;

    internal class ChartPlotAreaPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel = null!;
        private LineStyleEditor _styleBorderEditor = null!;
        private StyleBackgroundFillEditor _styleFillEditor = null!;
        private ControlGroupHeadingLabel _paddingEditorLabel = null!;
        private PaddingEditControl _paddingEditor = null!;
        public ChartPlotAreaPage(DvChartDesigner chartDesigner) : base(chartDesigner, false, nameof(DvChart.PlotArea_Panel))
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _styleBorderEditor = new LineStyleEditor(ServiceProvider,
                ChartDesigner.PlotArea.Border,
                DvChart.BorderGroupLabel);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, ChartDesigner.PlotArea.BackgroundColor, Chart, true, false);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChart.PlotAreaPageHeading };
            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChart.PaddingGroupLabel };
            _paddingEditor = new PaddingEditControl(ServiceProvider, ChartDesigner.PlotArea.Padding);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true,
                     _headingLabel,
                     _styleBorderEditor,
                     _styleFillEditor,
                     _paddingEditorLabel,
                     _paddingEditor
                    ));
                AutoScroll = true;
            }
        }

        public override Guid UserContext => SmartPanelContexts.DvChartPlotAreaContext;
    }
}
