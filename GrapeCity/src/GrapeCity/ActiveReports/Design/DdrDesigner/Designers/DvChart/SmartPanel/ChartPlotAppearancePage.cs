/*
 * Builds the smart-panel page for the appearance of the chart's selected plot. InitializeComponent
 * creates editors bound to that plot's config, line style and symbols, then chooses one stack of
 * them from the plot's PlotChartType and adds it to an auto-scrolling page. The constructor runs
 * it once, and it runs again each time the designer raises PlotTemplateChanged. OnResize forces a
 * relayout when the vertical scroll range disagrees with the stack's height.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Data Visualization chart item Plot Appearance designer action page in the smart panel
    /// </summary>
    internal class ChartPlotAppearancePage : ChartPageBase
    {
        private LineStyleEditor _lineStyleEditor;
        private ControlGroupHeadingLabel _commonGroup;
        private Control _backgroundColor;
        /// <summary>
        /// The first row holds clipping mode, offset and opacity, while the second leaves out
        /// offset and is placed only in the Gauge stack.
        /// </summary>
        private Control _clipOpacityOffsetEditors;
        private Control _clipOpacityEditors;
        private BarSettingsEditor _barSettings;
        private PlotLineStyleEditor _barPlotLineStyleEditor;
        private LineStyleEditor _symbolLineStyleEditor;
        private ControlGroupHeadingLabel _symbolSettingsGroup;
        private Control _symbolShapeVisible;
        private Control _symbolBackgroundColorOpacity;
        /// <summary>
        /// Holds the stack now shown; each rebuild reassigns it, and OnResize compares its height
        /// with the scroll range.
        /// </summary>
        private Control _layout;

        /// <param name="designer">A designer</param>
        public ChartPlotAppearancePage(DvChartDesigner designer)
            : base(designer, false, "PlotAppearance_Panel")
        {
            InitializeComponent();
            // A template change can change the plot's chart type, so the whole page is rebuilt to
            // show the editors for the new type.
            designer.PlotTemplateChanged += ChartDesigner_PlotTemplateChanged;
            // Resize is subscribed here rather than in InitializeComponent, so rebuilding the page
            // does not attach the handler again.
            Resize += OnResize;
        }

        private void ChartDesigner_PlotTemplateChanged(object sender, EventArgs e)
        {
            // Reads SelectedPlot again, so the editors bind to the plot's current objects before
            // the old controls are cleared.
            InitializeComponent();
        }

        /// <summary>
        /// Picks one stack of editors per plot chart type; each if block replaces the stack chosen
        /// by an earlier one.
        /// </summary>
        private void InitializeComponent()
        {
            var lineStyle = ChartDesigner.SelectedPlot.LineStyle;
            var symbolLine = ChartDesigner.SelectedPlot.Symbols.Line;
            var plotDesigner = ChartDesigner.SelectedPlot;

            _commonGroup = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.CommonGroupLabel };
            var backgroundColorProp = new DesignerActionPanel.PropertyInfo
            {
                Component = plotDesigner.Config,
                Label = DvChartSmartPanel.BackGroundColorLabel,
                PropertyName = "BackgroundColor",
            };

            _backgroundColor = Row(1, backgroundColorProp);

            var clipModeProp = new DesignerActionPanel.PropertyInfo
            {
                Component = plotDesigner.Config,
                Label = DvChartSmartPanel.ClipModeLabel,
                PropertyName = "ClippingMode",
                Dock = DockStyle.Bottom,
            };
            var offsetProp = new DesignerActionPanel.PropertyInfo
            {
                Component = plotDesigner.Config,
                Label = DvChartSmartPanel.OffsetLabel,
                PropertyName = "Offset",
                Dock = DockStyle.Bottom,
            };
            var opacityProp = new DesignerActionPanel.PropertyInfo
            {
                Component = plotDesigner.Config,
                Label = DvChartSmartPanel.OpacityLabel,
                PropertyName = "Opacity",
                Dock = DockStyle.Bottom,
            };

            _clipOpacityOffsetEditors = Row(1, clipModeProp, offsetProp, opacityProp);
            _clipOpacityEditors = Row(1, clipModeProp, opacityProp);

            _lineStyleEditor = new LineStyleEditor(
                               ServiceProvider,
                               lineStyle,
                               DvChartSmartPanel.PlotLineStyleGroupLabel);

            _lineStyleEditor.Margin = System.Windows.Forms.Padding.Empty;

            _barSettings = new BarSettingsEditor(ServiceProvider, plotDesigner);
            _barSettings.Margin = System.Windows.Forms.Padding.Empty;

            _barPlotLineStyleEditor = new PlotLineStyleEditor(ServiceProvider, plotDesigner.Config, DvChartSmartPanel.BarLinesStyleGroupLabel);
            _barPlotLineStyleEditor.Margin = System.Windows.Forms.Padding.Empty;

            _symbolLineStyleEditor = new LineStyleEditor(ServiceProvider, symbolLine, DvChartSmartPanel.SymbolBorderSettingsGroupLabel);

            _symbolSettingsGroup = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.SymbolSettingsGroupLabel };
            var symbolShapeProp = new DesignerActionPanel.PropertyInfo
            {
                Component = ChartDesigner.SelectedPlot.Symbols,
                Label = DvChartSmartPanel.SymbolShapeLabel,
                PropertyName = "SymbolShape",
            };

            var symbolVisibleProp = new DesignerActionPanel.PropertyInfo
            {
                Component = ChartDesigner.SelectedPlot.Symbols,
                Label = DvChartSmartPanel.SymbolVisibleLabel,
                PropertyName = "Symbols",
            };

            var symbolBackgroundColorProp = new DesignerActionPanel.PropertyInfo
            {
                Component = ChartDesigner.SelectedPlot.Symbols,
                Label = DvChartSmartPanel.BackGroundColorLabel,
                PropertyName = "BackgroundColor",
            };
            var symbolOpacityProp = new DesignerActionPanel.PropertyInfo
            {
                Component = ChartDesigner.SelectedPlot.Config,
                Label = DvChartSmartPanel.OpacityLabel,
                PropertyName = "SymbolOpacity",
            };
            var symbolSizeProp = new DesignerActionPanel.PropertyInfo
            {
                Component = ChartDesigner.SelectedPlot.Config,
                Label = DvChartSmartPanel.SymbolSizeLabel,
                PropertyName = "SymbolSize",
            };
            _symbolBackgroundColorOpacity = Row(1, symbolBackgroundColorProp, symbolOpacityProp, symbolSizeProp);

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Line || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RadarLine)
                {
                    _symbolShapeVisible = Row(1, symbolShapeProp, symbolVisibleProp);
                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _lineStyleEditor, _symbolSettingsGroup,  _symbolShapeVisible, _symbolBackgroundColorOpacity, _symbolLineStyleEditor);
                }

                if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.HighLowClose || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.HighLowOpenClose)
                {
                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _lineStyleEditor);
                }

                if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Bubble || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RadarBubble ||
                    plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Scatter || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RadarScatter)
                {
                    _symbolShapeVisible = Row(1, symbolShapeProp);
                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _symbolSettingsGroup, _symbolSettingsGroup, _symbolShapeVisible, _symbolBackgroundColorOpacity, _symbolLineStyleEditor);
                }

                if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Column || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RangeColumn ||
                    plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Bar || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RangeBar ||
                    plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Pie || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Gantt ||
                    plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Pyramid || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Funnel ||
                    plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.PolarBar || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.PolarColumn)
                {
                    if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Column || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RangeColumn ||
                        plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Bar || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RangeBar ||
                        plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Gantt)
                    {
                        _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _backgroundColor, _lineStyleEditor, _barSettings, _barPlotLineStyleEditor);
                    }
                    else
                    {
                        _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _backgroundColor, _lineStyleEditor, _barSettings);
                    }
                }

                if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Area || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RadarArea ||
                    plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.RangeArea || plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Candlestick)
                {
                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _backgroundColor, _lineStyleEditor);
                }

                if (plotDesigner.Component.PlotChartType == PageReportModel.DV.PlotChartType.Gauge)
                {
                    _layout = Stack(_commonGroup, _clipOpacityEditors, _backgroundColor, _lineStyleEditor);
                }
                Controls.Add(_layout);

                AutoScroll = true;
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            if (this.VerticalScroll.Visible)
            {
                // Runs only while a vertical scrollbar is showing and its range is above 100, so
                // short pages never force a relayout.
                if (this.VerticalScroll.Maximum > 100)
                {
                    // Forces a relayout only when the scroll range no longer matches the stacked
                    // content height, for example a layout 400 pixels tall expects a maximum of
                    // 399.
                    if (this.VerticalScroll.Maximum != (_layout.Height - 1))
                    {
                        this.PerformLayout();
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the designer from keeping this page alive and rebuilding it
            // after disposal.
            ChartDesigner.PlotTemplateChanged -= ChartDesigner_PlotTemplateChanged;
            base.Dispose(disposing);
        }

        /// <inheritdoc />
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotAppearanceContext;
            }
        }
    }
}
