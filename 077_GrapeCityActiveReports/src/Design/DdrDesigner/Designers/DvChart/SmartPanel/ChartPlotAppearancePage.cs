/*
 * Builds the plot appearance page of the chart smart panel from editors bound to the selected
 * plot's Config, and picks a layout by plot type. The constructor builds the page, and the
 * designer's PlotTemplateChanged event rebuilds it. Most listed types get the common heading, a
 * clip/offset row and an overlapping-labels row. Column and bar types also get bar settings and a
 * bar line-style editor. Gauge gets the common heading and a clip/overlapping row, and a resize
 * handler re-runs layout when the scroll range drifts from the layout height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using DvChartStrings=GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using DesignerActionPanelControl = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotAppearancePage : ChartPageBase
	{
		#region Properties

		public override Guid UserContext 
		{
			get { return ChartUserContexts.DvChartPlotAppearanceContext; }
		}

		#endregion
		public ChartPlotAppearancePage(DvChartDesigner designer) : base(designer, false, "PlotAppearance_Panel") 
		{
			InitializeComponent();

			// Keeps the page in step with the plot template; Dispose removes this subscription.
			designer.PlotTemplateChanged += new EventHandler(ChartDesigner_PlotTemplateChanged);
			Resize += new EventHandler(OnResize);
		}

		#region EventHandlers

		/// <summary>
		/// Re-runs InitializeComponent, which replaces every editor field and clears Controls, so
		/// the page is rebound to the newly selected plot.
		/// </summary>
		private void ChartDesigner_PlotTemplateChanged(object sender, EventArgs e)
		{
			InitializeComponent();
		}

		#endregion

        private ControlGroupHeadingLabel _commonGroup;

        /// <summary>
        /// Three rows share the same PropertyInfo objects: clip with offset, clip with overlapping
        /// labels (used only for Gauge), and overlapping labels alone.
        /// </summary>
        private Control _clipOffsetEditors;
        private Control _clipEditors;
        private Control _overlappingEditor;

		private BarSettingsEditor _barSettings;
		private PlotLineStyleEditor _barPlotLineStyleEditor;

        private Control _layout;

        /// <summary>
        /// Initializes the page controls for the selected plot type.
        /// </summary>
        private void InitializeComponent()
        {
            PlotDesigner plot = ChartDesigner.SelectedPlot;

            //Common to all
            _commonGroup = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartStrings.CommonGroupLabel };

            // Clip and Offset
            PropertyInfo clip = new PropertyInfo { Component = plot.Config, Label = DvChartStrings.ClipModeLabel, PropertyName = "ClippingMode", Dock = DockStyle.Bottom, };
            PropertyInfo offset = new PropertyInfo { Component = plot.Config, Label = DvChartStrings.OffsetLabel, PropertyName = "Offset", Dock = DockStyle.Bottom };
            PropertyInfo overlapping = new PropertyInfo { Component = plot.Config, Label = DvChartStrings.OverlappingLabelsModeLabel, PropertyName = "OverlappingLabels", Dock = DockStyle.Bottom };
            _clipOffsetEditors = Row(1, clip, offset);
            _clipEditors = Row(1, clip, overlapping);
            _overlappingEditor = Row(1, overlapping);

			//Specific
            _barSettings = new BarSettingsEditor(ServiceProvider, plot) { Margin = Padding.Empty };
			_barPlotLineStyleEditor = new PlotLineStyleEditor(ServiceProvider, plot.Config, DvChartStrings.BarLinesStyleGroupLabel) { Margin = Padding.Empty };

            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                // Line and RadarLine
                if (plot.Component.Type == PlotType.Line
                    || plot.Component.Type == PlotType.RadarLine)
                {
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
                }

                // HighLowClose and HighLowOpenClose
                if (plot.Component.Type == PlotType.HighLowClose
                    || plot.Component.Type == PlotType.HighLowOpenClose)
                {
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
                }
             
                // Bubble and Scatter
                if (plot.Component.Type == PlotType.Bubble
                    || plot.Component.Type == PlotType.RadarBubble
                    || plot.Component.Type == PlotType.Scatter
                    || plot.Component.Type == PlotType.RadarScatter)
                {
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
                }
            
                // Column and Bar
                if (plot.Component.Type == PlotType.Column
                    || plot.Component.Type == PlotType.RangeColumn
                    || plot.Component.Type == PlotType.Bar
                    || plot.Component.Type == PlotType.RangeBar)
                {
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor, _barSettings, _barPlotLineStyleEditor);
                }      
                
                // Area          or           Pie           or         Pyramid        or       Funnel        or    PolarBar         or PolarColumn
                if (plot.Component.Type == PlotType.Area
                    || plot.Component.Type == PlotType.RadarArea 
                    || plot.Component.Type == PlotType.RangeArea
                    || plot.Component.Type == PlotType.Candlestick
                    || plot.Component.Type == PlotType.Pie
                    || plot.Component.Type == PlotType.Gantt
                    || plot.Component.Type == PlotType.Pyramid
                    || plot.Component.Type == PlotType.Funnel
                    || plot.Component.Type == PlotType.PolarBar
                    || plot.Component.Type == PlotType.PolarColumn) 
                {
                    _layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
                }   
                
                if (plot.Component.Type == PlotType.Gauge)
                {
                    _layout = Stack(_commonGroup, _clipEditors);
                }  

                Controls.Add(_layout);

                this.AutoScroll = true;
            }
        }

        /// <summary>
        /// Acts only when the vertical scrollbar is shown and its Maximum exceeds 100; for example,
        /// a layout 400 high with a Maximum of 350 triggers PerformLayout to recompute the scroll
        /// range.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            if (VerticalScroll.Visible )
            {
                if (VerticalScroll.Maximum > 100)
                {
                    if (VerticalScroll.Maximum != _layout.Height - 1)
                        PerformLayout();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooked before base disposal so the designer no longer calls back into a disposed
            // page.
            ChartDesigner.PlotTemplateChanged -= ChartDesigner_PlotTemplateChanged;
            base.Dispose(disposing);
        }
    }
}
