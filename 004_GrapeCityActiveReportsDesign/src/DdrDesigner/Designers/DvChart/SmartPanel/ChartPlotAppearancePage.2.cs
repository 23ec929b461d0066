/*
 * Builds the plot appearance page for the designer's selected plot. The page stacks clip mode,
 * offset and overlapping-label editors, plus bar settings and line style for bar and line plots.
 * Whenever the plot template changes, the page rebuilds its controls from scratch.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotAppearancePage : ChartPageBase
	{
		#region Contructor

		public ChartPlotAppearancePage(DvChartDesigner chart)
			: base(chart, false, "PlotAppearance_Panel")
		{
			InitializeComponent();

			// The handler is removed in Dispose.
			chart.PlotTemplateChanged += ChartDesigner_PlotTemplateChanged;
			Resize += OnResize;
		}

		private void ChartDesigner_PlotTemplateChanged(object sender, EventArgs e)
		{
			InitializeComponent();
		}

		#endregion

		#region Private Member Functions

		private void InitializeComponent()
		{
			var components = ChartDesigner.SelectedPlot;

			_commonGroup = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = Resources.DvChartSmartPanel.CommonGroupLabel
			};

			var clipMode = new DesignerActionPanel.PropertyInfo
			{
				Component = components.Config,
				Label = Resources.DvChartSmartPanel.ClipModeLabel,
				PropertyName = "ClippingMode",
				Dock = DockStyle.Bottom
			};

			var offset = new DesignerActionPanel.PropertyInfo
			{
				Component = components.Config,
				Label = Resources.DvChartSmartPanel.OffsetLabel,
				PropertyName = "Offset",
				Dock = DockStyle.Bottom
			};

			var overlappingLabels = new DesignerActionPanel.PropertyInfo
			{
				Component = components.Config,
				Label = Resources.DvChartSmartPanel.OverlappingLabelsModeLabel,
				PropertyName = "OverlappingLabels",
				Dock = DockStyle.Bottom
			};

			_clipOffsetEditors = Row(1, clipMode, offset);
			_clipEditors = Row(1, clipMode, overlappingLabels);
			_overlappingEditor = Row(1, overlappingLabels);

			_barSettings = new BarSettingsEditor(ServiceProvider, components) { Margin = Padding.Empty };
			_barPlotLineStyleEditor = new PlotLineStyleEditor(ServiceProvider, components.Config,
				Resources.DvChartSmartPanel.BarLinesStyleGroupLabel)
			{
				Margin = Padding.Empty
			};

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				if ((components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.XYPlot) ||
						(components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Custom))
					_layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
				if ((components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Bubble)
								|| (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Scatter))
					_layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);

				if ((components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Polygon)
								|| (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Pie)
								|| (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.HiLowOpenClose)
								|| (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.ClusteredBar))
					_layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
				if ((components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Bar)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedBar)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Line)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedLine))
					_layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor,
						_barSettings, _barPlotLineStyleEditor);
				if ((components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Spline)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedSpline)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Step)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedStep)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedArea)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Area)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedSplineArea)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.SplineArea)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StepArea)
						 || (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.StackedStepArea))
					_layout = Stack(_commonGroup, _clipOffsetEditors, _overlappingEditor);
				if (components.Component.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Candlestick)
					_layout = Stack(_commonGroup, _clipEditors);

				Controls.Add(_layout);
				AutoScroll = true;
			}
		}

		#endregion
		#region OnEvents

		private void OnResize(object sender, EventArgs e)
		{
			// Re-lays out only when the vertical scroll bar is shown, its range exceeds 100 and it
			// no longer matches the layout height.
			if (VerticalScroll.Visible && VerticalScroll.Maximum > 100 && VerticalScroll.Maximum != _layout.Height - 1)
				PerformLayout();
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing keeps the designer's event from calling back into a disposed page.
			ChartDesigner.PlotTemplateChanged -= ChartDesigner_PlotTemplateChanged;
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		public override Guid UserContext => SmartPanelContexts.DvChartPlotAppearanceContext;

		#endregion
	}
}
