/*
 * Builds the smart-panel pages that edit a chart designer's selected plot and its plot area. The
 * action page wraps the selected plot's action in one editor. The appearance page creates editors
 * for the plot's config, line style and symbols, then stacks only those that suit the plot's chart
 * type. It rebuilds itself whenever the designer raises PlotTemplateChanged. The area page stacks
 * border, fill and padding editors, and each page reports its own smart-panel context GUID.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    #region UI

    internal class ChartPlotActionPage : ChartPageBase
    {
        public ChartPlotActionPage(DvChartDesigner plot) : base(plot, "PlotAction_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// The editor is bound to the selected plot's action, with the chart as the owning
        /// component.
        /// </summary>
        private void InitializeComponent()
        {
            var selectedPlott = ChartDesigner.SelectedPlot.Component;

            _actionEditor = new ActionEditor(ServiceProvider, new DesignAction((IComponent)Chart, selectedPlott.Config.Action), showPropertyGridLabel: false);

            // Adding Controls on Page 
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_actionEditor);
            }
        }

        public override Guid UserContext
        {
            get
            {

                return SmartPanelContexts.DvChartPlotActionContext;
            }
        }
    }

    internal class ChartPlotAppearancePage : ChartPageBase
    {
        private ControlGroupHeadingLabel _commonGroup;
        private Control _backgroundColor;
        private Control _barSettings;
        private LineStyleEditor _lineStyleEditor;
        private PlotLineStyleEditor _barPlotLineStyleEditor;
        private LineStyleEditor _symbolLineStyleEditor;
        private Control _clipOpacityOffsetEditors;
        private Control _clipOpacityEditors;
        private ControlGroupHeadingLabel _symbolSettingsGroup;
        private Control _symbolBackgroundColorOpacity;
        private Control _symbolShapeVisible;
        private Control _layout;

        public ChartPlotAppearancePage(DvChartDesigner plot) : base(plot, false, "PlotAppearance_Panel")
        {
            InitializeComponent();
            // The handler is removed in Dispose, so the designer stops calling into a disposed
            // page.
            plot.PlotTemplateChanged += ChartDesigner_PlotTemplateChanged;
            Resize += OnResize;
        }

        private void ChartDesigner_PlotTemplateChanged(object sender, EventArgs e)
        {
            InitializeComponent();

        }

        /// <summary>
        /// Every editor is rebuilt on each call, even ones the chosen layout leaves out. Bar-like
        /// types add background color and bar settings. Only Bar, Histogram, Column, StockBar and
        /// CandleStick also get the bar line-style editor. Pie uses the clip and opacity row
        /// without Offset.
        /// </summary>
        private void InitializeComponent()
        {

            // Grouping
            var lineStyle = ChartDesigner.SelectedPlot.LineStyle;
            var symborderstyle = ChartDesigner.SelectedPlot.Symbols.Line;
            
            var selectedPlott = ChartDesigner.SelectedPlot;


            _commonGroup = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.CommonGroupLabel };

            _backgroundColor = Row(1,
                new PropertyInfo() { Component = selectedPlott.Config, Label = DvChartSmartPanel.BackGroundColorLabel, PropertyName = nameof(selectedPlott.Config.BackgroundColor) });
            _clipOpacityOffsetEditors = Row(1,
                new PropertyInfo() { Component = selectedPlott.Config, Label = DvChartSmartPanel.ClipModeLabel, PropertyName = nameof(selectedPlott.Config.ClippingMode), Dock = DockStyle.Bottom },
                new PropertyInfo() { Component = selectedPlott.Config, Label = DvChartSmartPanel.OffsetLabel, PropertyName = nameof(selectedPlott.Config.Offset), Dock = DockStyle.Bottom },
                new PropertyInfo() { Component = selectedPlott.Config, Label = DvChartSmartPanel.OpacityLabel, PropertyName = nameof(selectedPlott.Config.Opacity), Dock = DockStyle.Bottom }
                );

            _clipOpacityEditors = Row(1,
                new PropertyInfo() { Component = selectedPlott.Config, Label = DvChartSmartPanel.ClipModeLabel, PropertyName = nameof(selectedPlott.Config.ClippingMode), Dock = DockStyle.Bottom },
                new PropertyInfo() { Component = selectedPlott.Config, Label = DvChartSmartPanel.OpacityLabel, PropertyName = nameof(selectedPlott.Config.Opacity), Dock = DockStyle.Bottom }
                );

            _lineStyleEditor = new LineStyleEditor(ServiceProvider, lineStyle, DvChartSmartPanel.PlotLineStyleGroupLabel) { Margin = Padding.Empty };
            _barSettings = new BarSettingsEditor(ServiceProvider, selectedPlott) { Margin = Padding.Empty };
            _barPlotLineStyleEditor = new PlotLineStyleEditor(ServiceProvider, selectedPlott.Config, DvChartSmartPanel.BarLinesStyleGroupLabel) { Margin = Padding.Empty };
            _symbolLineStyleEditor = new LineStyleEditor(ServiceProvider, symborderstyle, DvChartSmartPanel.SymbolBorderSettingsGroupLabel);

            _symbolSettingsGroup = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.SymbolSettingsGroupLabel };

            _symbolBackgroundColorOpacity = Row(1,
                        new PropertyInfo() { Component = ChartDesigner.SelectedPlot.Symbols, Label = DvChartSmartPanel.BackGroundColorLabel, PropertyName = nameof(selectedPlott.Symbols.BackgroundColor) },
                        new PropertyInfo() { Component = ChartDesigner.SelectedPlot.Config, Label = DvChartSmartPanel.OpacityLabel, PropertyName = nameof(selectedPlott.Config.SymbolOpacity) },
                        new PropertyInfo() { Component = ChartDesigner.SelectedPlot.Config, Label = DvChartSmartPanel.SymbolSizeLabel, PropertyName = nameof(selectedPlott.Config.SymbolSize) }
                        );

            // Adding Controls on Page 
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();


                if ((selectedPlott.Component.PlotChartType == PlotChartType.Bubble || selectedPlott.Component.PlotChartType == PlotChartType.Scatter))
                {
                    _symbolShapeVisible = Row(1,
                        new PropertyInfo() { Component = ChartDesigner.SelectedPlot.Symbols, Label = DvChartSmartPanel.SymbolShapeLabel, PropertyName = nameof(selectedPlott.Symbols.SymbolShape) },
                        new PropertyInfo() { Component = ChartDesigner.SelectedPlot.Symbols, Label = DvChartSmartPanel.SymbolVisibleLabel, PropertyName = nameof(selectedPlott.Symbols.Symbols) }
                        );

                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _lineStyleEditor, _symbolSettingsGroup, _symbolShapeVisible, _symbolBackgroundColorOpacity, _symbolLineStyleEditor);
                }

                if (selectedPlott.Component.PlotChartType == PlotChartType.Line || selectedPlott.Component.PlotChartType == PlotChartType.Spline)
                {
                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _lineStyleEditor);

                }

                if (selectedPlott.Component.PlotChartType == PlotChartType.Area
                    || selectedPlott.Component.PlotChartType == PlotChartType.Stepwise
                    || selectedPlott.Component.PlotChartType == PlotChartType.RangeArea
                    || selectedPlott.Component.PlotChartType == PlotChartType.StackedArea)
                {
                    _symbolShapeVisible = Row(1,
                        new PropertyInfo() { Component = ChartDesigner.SelectedPlot.Symbols, Label = DvChartSmartPanel.SymbolShapeLabel, PropertyName = nameof(selectedPlott.Symbols.SymbolShape) }
                        );

                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _symbolSettingsGroup, _symbolSettingsGroup, _symbolShapeVisible, _symbolBackgroundColorOpacity, _symbolLineStyleEditor);
                }
              
                if (selectedPlott.Component.PlotChartType == PlotChartType.Bar
                    || selectedPlott.Component.PlotChartType == PlotChartType.Histogram
                    || selectedPlott.Component.PlotChartType == PlotChartType.Column
                    || selectedPlott.Component.PlotChartType == PlotChartType.StockBar
                    || selectedPlott.Component.PlotChartType == PlotChartType.Bolinger
                    || selectedPlott.Component.PlotChartType == PlotChartType.CandleStick
                    || selectedPlott.Component.PlotChartType == PlotChartType.HighLowOpenClose
                    || selectedPlott.Component.PlotChartType == PlotChartType.HighLowClose
                    || selectedPlott.Component.PlotChartType == PlotChartType.RangeBar
                    || selectedPlott.Component.PlotChartType == PlotChartType.RangeColumn
                    )
                {
                    if (selectedPlott.Component.PlotChartType == PlotChartType.Bar || selectedPlott.Component.PlotChartType == PlotChartType.Histogram || selectedPlott.Component.PlotChartType == PlotChartType.Column
                        || selectedPlott.Component.PlotChartType == PlotChartType.StockBar
                        || selectedPlott.Component.PlotChartType == PlotChartType.CandleStick)
                    {
                        _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _backgroundColor, _lineStyleEditor, _barSettings, _barPlotLineStyleEditor);
                    }
                    else
                    {
                        _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _backgroundColor, _lineStyleEditor, _barSettings);
                    }
                }

                if (selectedPlott.Component.PlotChartType == PlotChartType.FinancialCandle
                    || selectedPlott.Component.PlotChartType == PlotChartType.FasterStochastic
                    || selectedPlott.Component.PlotChartType == PlotChartType.SlowerStochastic
                    || selectedPlott.Component.PlotChartType == PlotChartType.Stochastic)
                {
                    _layout = Stack(_commonGroup, _clipOpacityOffsetEditors, _backgroundColor, _lineStyleEditor);
                }

                if (selectedPlott.Component.PlotChartType == PlotChartType.Pie)
                {
                    _layout = Stack(_commonGroup, _clipOpacityEditors, _backgroundColor, _lineStyleEditor);
                }

                Controls.Add(_layout);
                AutoScroll = true;
            }
        }

        /// <summary>
        /// Re-runs the layout when the vertical scrollbar is shown and its maximum
        /// does not match the height of the layout minus one.
        /// </summary>

        private void OnResize(object sender, EventArgs e)
        {
            if (VerticalScroll.Visible == true)
            {
                if (VerticalScroll.Maximum > 100)
                {
                    if (VerticalScroll.Maximum != _layout.Height - 1)
                    {
                        PerformLayout();
                    }
                }
            }
        }


        /// <summary>
        /// Unsubscribes before base disposal so no later template change reaches this page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ChartDesigner.PlotTemplateChanged -= ChartDesigner_PlotTemplateChanged;
            base.Dispose(disposing);
        }

        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotAppearanceContext;
            }
        }
    }

    internal class ChartPlotAreaPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private ControlGroupHeadingLabel _paddingEditorLabel;
        private PaddingEditControl _paddingEditor;

        public ChartPlotAreaPage(DvChartDesigner plot) : base(plot, false, "PlotArea_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passing true to Stack sets a layout flag used only by this page.
        /// </summary>
        private void InitializeComponent()
        {
            _styleBorderEditor = new LineStyleEditor(ServiceProvider, ChartDesigner.PlotArea.Border, DvChartSmartPanel.BorderGroupLabel);
            _styleFillEditor = new StyleBackgroundFillEditor(this.ServiceProvider, this.ChartDesigner.PlotArea.BackgroundColor, this.Chart, true, false);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PlotAreaPageHeading };
            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };
            _paddingEditor = new PaddingEditControl(ServiceProvider, ChartDesigner.PlotArea.Padding);

            // Adding Controls on Page 
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, _headingLabel, _styleBorderEditor, _styleFillEditor, _paddingEditorLabel, _paddingEditor));
                AutoScroll = true;
            }
        }

        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotAreaContext;
            }
        }
    }
    #endregion UI
}
