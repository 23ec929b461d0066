/*
 * Builds the smart-panel page that edits the border, background fill and padding of the chart's
 * plot area, binding each editor to ChartDesigner.PlotArea when the constructor runs. The editors
 * sit in one vertical stack under a heading, and the page scrolls when the stack is taller than
 * the panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Data Visualization chart item Plot Border And Background designer action page in the smart panel
    /// </summary>
    internal class ChartPlotAreaPage : ChartPageBase
    {
        /// <summary>
        /// The heading sits at the top of the stack, above the border editor.
        /// </summary>
        private ChildPanelHeadingLabel _headingLabel;
        private LineStyleEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;
        private ControlGroupHeadingLabel _paddingEditorLabel;
        /// <summary>
        /// Edits PlotArea.Padding, shown under its own group heading at the bottom of the stack.
        /// </summary>
        private PaddingEditControl _paddingEditor;

        /// <param name="designer">A designer</param>
        public ChartPlotAreaPage(DvChartDesigner designer)
            : base(designer, false, "PlotArea_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits the border, background fill and padding of the chart's plot area in one scrollable
        /// vertical stack.
        /// </summary>
        private void InitializeComponent()
        {
            _styleBorderEditor = new LineStyleEditor(
                this.ServiceProvider,
                ChartDesigner.PlotArea.Border,
                DvChartSmartPanel.BorderGroupLabel);

           _styleFillEditor = new StyleBackgroundFillEditor(this.ServiceProvider, ChartDesigner.PlotArea.BackgroundColor, this.Chart, true, false);

           _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PlotAreaPageHeading };

            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };

            this._paddingEditor = new PaddingEditControl(
                ServiceProvider,
                ChartDesigner.PlotArea.Padding);

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                this.Controls.Add(
                    Stack(
                        true,
                        this._headingLabel,
                        this._styleBorderEditor,
                        this._styleFillEditor,
                        this._paddingEditorLabel,
                        this._paddingEditor));

                AutoScroll = true;
            }
        }

        /// <inheritdoc />
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotAreaContext;
            }
        }
    }
}
