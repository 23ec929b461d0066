/*
 * Builds the plot appearance page of the chart smart panel, with editors bound to the selected
 * plot's Config for clipping mode, offset and overlapping labels, arranged according to the plot
 * type. The page listens to the designer's PlotTemplateChanged event and rebuilds all its controls
 * from the current selected plot each time it fires. It detaches that handler on dispose. A resize
 * handler forces a layout pass when the vertical scroll range stops matching the layout height.
 */
#nullable enable
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using PropertyInfo = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel.PropertyInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using DvChart = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;

    internal class ChartPlotAppearancePage : ChartPageBase
    {
        private ControlGroupHeadingLabel _commonGroup;
        private Control _clipOffsetEditors;
        private Control _clipEditors;
        private Control _overlappingEditor;
        private BarSettingsEditor _barSettings;
        private PlotLineStyleEditor _barPlotLineStyleEditor;
        private Control _layout;

        public ChartPlotAppearancePage(DvChartDesigner chartDesigner) : base(chartDesigner, false, nameof(DvChart.PlotAppearance_Panel))
        {
            InitializeComponent();
            // Rebuilding on a template change binds the editors to the new plot's Config instead
            // of the one selected when the page was created.
            chartDesigner.PlotTemplateChanged += ChartDesigner_PlotTemplateChanged;
            Resize += OnResize;
        }

        private void ChartDesigner_PlotTemplateChanged(object? sender, EventArgs e)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call creates new editor instances, and Controls.Clear drops the previous layout
        /// before the one chosen for the plot type is added. Waterfall pairs clip mode with
        /// overlapping labels, while the other listed types pair clip mode with offset.
        /// </summary>
        private void InitializeComponent()
        {
            var plot = ChartDesigner.SelectedPlot!;
            _commonGroup = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChart.CommonGroupLabel };
            var clipModeInfo = new PropertyInfo
            {
                Component = plot.Config,
                Label = DvChart.ClipModeLabel,
                PropertyName = nameof(PlotConfig.ClippingMode),
                Dock = DockStyle.Fill
            };
            var offsetInfo = new PropertyInfo
            {
                Component = plot.Config,
                Label = DvChart.OffsetLabel,
                PropertyName = nameof(PlotConfig.Offset),
                Dock = DockStyle.Fill
            };
            var overlappingInfo = new PropertyInfo
            {
                Component = plot.Config,
                Label = DvChart.OverlappingLabelsModeLabel,
                PropertyName = nameof(PlotConfig.OverlappingLabels),
                Dock = DockStyle.Fill
            };
            _clipOffsetEditors = Row(1, clipModeInfo, offsetInfo);
            _clipEditors = Row(1, clipModeInfo, overlappingInfo);
            _overlappingEditor = Row(1, overlappingInfo);
            _barSettings = new BarSettingsEditor(ServiceProvider, plot) { Margin = Padding.Empty };
            _barPlotLineStyleEditor = new PlotLineStyleEditor(ServiceProvider, plot.Config, DvChart.BarLinesStyleGroupLabel) { Margin = Padding.Empty };
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                if (plot.Component.Type == PlotType.Bubble || plot.Component.Type == PlotType.Point)
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);

                if (plot.Component.Type == PlotType.OHLC || plot.Component.Type == PlotType.Candlestick)
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);

                if (plot.Component.Type == PlotType.Line3D || plot.Component.Type == PlotType.Line3DStacked ||
                    plot.Component.Type == PlotType.LineStacked || plot.Component.Type == PlotType.Line)
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);


                if (plot.Component.Type == PlotType.Area3D || plot.Component.Type == PlotType.AreaStacked ||
                    plot.Component.Type == PlotType.Area3DStacked || plot.Component.Type == PlotType.Area)
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor, _barSettings, _barPlotLineStyleEditor);

                if (plot.Component.Type == PlotType.Bar3DStacked || plot.Component.Type == PlotType.Bar3DClustered ||
                    plot.Component.Type == PlotType.BarStacked || plot.Component.Type == PlotType.BarClustered ||
                    plot.Component.Type == PlotType.BarStacked100Percents || plot.Component.Type == PlotType.BarStacked100Percents3D ||
                    plot.Component.Type == PlotType.BarClustered3D || plot.Component.Type == PlotType.Bar3DStacked100Percents ||
                    plot.Component.Type == PlotType.BarStacked3D || plot.Component.Type == PlotType.Bar3D)
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);

                if (plot.Component.Type == PlotType.Waterfall)
                    _layout = Stack(_commonGroup, _clipEditors);

                Controls.Add(_layout);
                AutoScroll = true;
            }
        }

        private void OnResize(object? sender, EventArgs e)
        {
            if (VerticalScroll.Visible)
            {
                if (VerticalScroll.Maximum > 100)
                {
                    if (VerticalScroll.Maximum != _layout.Height - 1)
                    {
                        // perform layout to prevent loosing focus when widget is no more visible
                        PerformLayout();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching here stops the designer from rebuilding the controls of a disposed page.
            ChartDesigner.PlotTemplateChanged -= ChartDesigner_PlotTemplateChanged;
            base.Dispose(disposing);
        }
        public override Guid UserContext => SmartPanelContexts.DvChartPlotAppearanceContext;
    }
}
