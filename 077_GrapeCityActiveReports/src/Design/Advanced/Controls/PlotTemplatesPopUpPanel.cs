/*
 * Builds a scrollable pop-up of chart template buttons grouped by chart family, and adds keyboard
 * navigation between the groups. The constructor lays out the controls, attaches the custom
 * scrollbar to the inner panel, and fills each group with buttons that all report their template
 * type through the same onButtonClick callback. Up and Down move the selection from group to group
 * in the inner panel's control order. While that happens, every group's BlockMouseMove flag is
 * set, and a 500 ms timer clears it again. RefreshSelectedPlotBackground forwards the current
 * template type to every group.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using DvChartResources = GrapeCity.ActiveReports.Advanced.Win.Resources.DvChartResources;
	internal class PlotTemplatesPopUpPanel : PopUpPanel
	{
		/// <summary>
		/// Created disabled; ProcessCmdKey starts it after a move between groups, and its own tick
		/// handler stops it, so it fires once per start.
		/// </summary>
		private Timer _timer;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds the ten groups. Its Controls order, from miscGroup at index 0 to columnGroup at
		/// index 9, is the order keyboard navigation walks.
		/// </summary>
		private Panel innerPanel;
		private PlotTemplatesGroup columnGroup;
		private PlotTemplatesGroup lineGroup;
		private PlotTemplatesGroup barGroup;
		private PlotTemplatesGroup spiralGroup;
		private PlotTemplatesGroup pieGroup;
		private PlotTemplatesGroup areaGroup;
		private PlotTemplatesGroup miscGroup;
		private PlotTemplatesGroup polarGroup;
		private PlotTemplatesGroup radarGroup;
		private PlotTemplatesGroup rangeGroup;
		private VerticalScrollbar scrollbar;
		private Panel mainPanel;

		public PlotTemplatesPopUpPanel(System.Action<DvChartTemplateType> onButtonClick)
		{
			InitializeComponent();
			// Must come after InitializeComponent, because both controls are created there.
			scrollbar.SetScrolledControl(innerPanel);

			// Each call passes an image, the template type the button stands for, text built from
			// shared resource strings (e.g. Column + " " + Stacked), and the shared callback that
			// receives the type.
			columnGroup.AddButton(DvChartResources.DvChartColumn, DvChartTemplateType.Column, CommonResources.Column, onButtonClick);
			columnGroup.AddButton(DvChartResources.DvChartColumnStacked, DvChartTemplateType.ColumnStacked, CommonResources.Column + " " + CommonResources.Stacked, onButtonClick);
			columnGroup.AddButton(DvChartResources.DvChartColumnPercentStacked, DvChartTemplateType.ColumnPercent, CommonResources.Column + " " + CommonResources.PercentStacked, onButtonClick);

			barGroup.AddButton(DvChartResources.DvChartBar, DvChartTemplateType.Bar, CommonResources.Bar, onButtonClick);
			barGroup.AddButton(DvChartResources.DvChartBarStacked, DvChartTemplateType.BarStacked, CommonResources.Bar + " " + CommonResources.Stacked, onButtonClick);
			barGroup.AddButton(DvChartResources.DvChartBarPercentStacked, DvChartTemplateType.BarPercent, CommonResources.Bar + " " + CommonResources.PercentStacked, onButtonClick);

			lineGroup.AddButton(DvChartResources.DvChartLine, DvChartTemplateType.Line, CommonResources.Line, onButtonClick);
			lineGroup.AddButton(DvChartResources.DvChartLineSmooth, DvChartTemplateType.LineSmooth, CommonResources.SmoothLine, onButtonClick);

			areaGroup.AddButton(DvChartResources.DvChartArea, DvChartTemplateType.Area, CommonResources.Area, onButtonClick);
			areaGroup.AddButton(DvChartResources.DvChartAreaStacked, DvChartTemplateType.AreaStacked, CommonResources.Area + " " + CommonResources.Stacked, onButtonClick);
			areaGroup.AddButton(DvChartResources.DvChartAreaPercentStacked, DvChartTemplateType.AreaPercent, CommonResources.Area + " " + CommonResources.PercentStacked, onButtonClick);

			// Pie and doughnut buttons map to the Stacked variants of their template types.
			pieGroup.AddButton(DvChartResources.DvChartPie, DvChartTemplateType.PieStacked, CommonResources.Pie, onButtonClick);
			pieGroup.AddButton(DvChartResources.DvChartDoughnut, DvChartTemplateType.DoughnutStacked, CommonResources.Doughnut, onButtonClick);

			spiralGroup.AddButton(DvChartResources.DvChartSpiral, DvChartTemplateType.Spiral, CommonResources.Spiral, onButtonClick);
			spiralGroup.AddButton(DvChartResources.DvChartSpiralStacked, DvChartTemplateType.SpiralStacked, CommonResources.Spiral + " " + CommonResources.Stacked, onButtonClick);
			spiralGroup.AddButton(DvChartResources.DvChartSpiralPercentStacked, DvChartTemplateType.SpiralPercent, CommonResources.Spiral + " " + CommonResources.PercentStacked, onButtonClick);

			polarGroup.AddButton(DvChartResources.DvChartPolar, DvChartTemplateType.Polar, CommonResources.Polar, onButtonClick);
			polarGroup.AddButton(DvChartResources.DvChartPolarStacked, DvChartTemplateType.PolarStacked, CommonResources.Polar + " " + CommonResources.Stacked, onButtonClick);
			polarGroup.AddButton(DvChartResources.DvChartPolarPercentStacked, DvChartTemplateType.PolarPercent, CommonResources.Polar + " " + CommonResources.PercentStacked, onButtonClick);

			miscGroup.AddButton(DvChartResources.DvChartPyramid, DvChartTemplateType.PyramidStacked, CommonResources.Pyramid, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartFunnel, DvChartTemplateType.FunnelStacked, CommonResources.Funnel, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartBubble, DvChartTemplateType.Bubble, CommonResources.Bubble, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartScatter, DvChartTemplateType.Scatter, CommonResources.Scatter, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartGantt, DvChartTemplateType.Gantt, CommonResources.Gantt, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartCandlestick, DvChartTemplateType.Candlestick, CommonResources.Candlestick, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartHighLowClose, DvChartTemplateType.HighLowClose, CommonResources.HighLowClose, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartHighLowOpenClose, DvChartTemplateType.HighLowOpenClose, CommonResources.HighLowOpenClose, onButtonClick);
			miscGroup.AddButton(DvChartResources.DvChartGauge, DvChartTemplateType.Gauge, CommonResources.Gauge, onButtonClick);

			radarGroup.AddButton(DvChartResources.DvChartRadarArea, DvChartTemplateType.RadarArea, CommonResources.RadarArea, onButtonClick);
			radarGroup.AddButton(DvChartResources.DvChartRadarBubble, DvChartTemplateType.RadarBubble, CommonResources.RadarBubble, onButtonClick);
			radarGroup.AddButton(DvChartResources.DvChartRadarScatter, DvChartTemplateType.RadarScatter, CommonResources.RadarScatter, onButtonClick);
			radarGroup.AddButton(DvChartResources.DvChartRadarLine, DvChartTemplateType.RadarLine, CommonResources.RadarLine, onButtonClick);

			// Range templates reuse the area, bar and column images, so only the template type and
			// the text tell these buttons apart from those groups' buttons.
			rangeGroup.AddButton(DvChartResources.DvChartArea, DvChartTemplateType.RangeArea, CommonResources.RangeArea, onButtonClick);
			rangeGroup.AddButton(DvChartResources.DvChartBar, DvChartTemplateType.RangeBar, CommonResources.RangeBar, onButtonClick);
			rangeGroup.AddButton(DvChartResources.DvChartColumn, DvChartTemplateType.RangeColumn, CommonResources.RangeColumn, onButtonClick);

			_timer = new Timer();
			_timer.Interval = 500;
			_timer.Tick += BlockTimerEventHandler;
			_timer.Enabled = false;
		}

		/// <summary>
		/// Lets every group handle mouse movement again, then stops the timer.
		/// </summary>
		private void BlockTimerEventHandler(object sender, EventArgs e)
		{
			foreach (var group in innerPanel.Controls.OfType<PlotTemplatesGroup>())
			{
				group.BlockMouseMove = false;
			}
			_timer.Enabled = false;
		}

		/// <summary>
		/// Handles Up and Down itself and always reports them handled; any other key goes to the
		/// base class.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Down:
				case Keys.Up:
					{
						// Starts from the focused group, or from index 0 (miscGroup) when no group
						// has focus.
						var currentGroup = innerPanel.Controls.OfType<PlotTemplatesGroup>().FirstOrDefault(c => c.Focused) ?? innerPanel.Controls[0] as PlotTemplatesGroup;

						// Mouse-move handling is blocked in every group while keys drive the
						// selection; the timer started below clears the flag.
						innerPanel.Controls.OfType<PlotTemplatesGroup>().ForEach(f => f.BlockMouseMove = true);

						// If the current group moves within its own buttons, it consumes the key
						// and no group change happens.
						if (currentGroup.ProcessedInsideGroup(keyData)) return true;

						var indexCurrentGroup = innerPanel.Controls.IndexOf(currentGroup);

						PlotTemplatesGroup nextGroup = null;
						// Up goes to the next higher index and Down to the next lower, each
						// wrapping: Up from columnGroup (9) lands on miscGroup (0), and Down from
						// miscGroup lands on columnGroup.
						if (keyData == Keys.Up)
						{
							if (indexCurrentGroup < innerPanel.Controls.Count - 1)
								nextGroup = innerPanel.Controls[indexCurrentGroup + 1] as PlotTemplatesGroup;
							else
								nextGroup = innerPanel.Controls[0] as PlotTemplatesGroup;
						}
						if (keyData == Keys.Down)
						{
							if (indexCurrentGroup > 0)
								nextGroup = innerPanel.Controls[indexCurrentGroup - 1] as PlotTemplatesGroup;
							else
								nextGroup = innerPanel.Controls[innerPanel.Controls.Count - 1] as PlotTemplatesGroup;
						}
						// Hides the tooltips of the group being left, then has the next group
						// select a button in the same column; the second argument is true only for
						// Down.
						currentGroup.GetButtons().ForEach(g => currentGroup.HideToolTip(g));
						nextGroup.SelectButton(currentGroup.GetActiveButtonColumn(), keyData == Keys.Down);
						_timer.Enabled = true;
					}
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Passes the chosen template type to each of the ten groups in turn.
		/// </summary>
		public void RefreshSelectedPlotBackground(DvChartTemplateType plotType)
		{
			columnGroup.RefreshSelectedPlotBackground(plotType);
			barGroup.RefreshSelectedPlotBackground(plotType);
			lineGroup.RefreshSelectedPlotBackground(plotType);
			areaGroup.RefreshSelectedPlotBackground(plotType);
			pieGroup.RefreshSelectedPlotBackground(plotType);
			spiralGroup.RefreshSelectedPlotBackground(plotType);
			polarGroup.RefreshSelectedPlotBackground(plotType);
			miscGroup.RefreshSelectedPlotBackground(plotType);
			radarGroup.RefreshSelectedPlotBackground(plotType);
			rangeGroup.RefreshSelectedPlotBackground(plotType);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets innerPanel's scroll maxima and visibility while AutoScroll is off and only then
		/// turns AutoScroll back on, which keeps the built-in scrollbars hidden and leaves the
		/// custom one visible. Group labels are assigned after ApplyResources, so these fixed
		/// strings are what the groups end up with.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotTemplatesPopUpPanel));
			mainPanel = new Panel();
			scrollbar = new VerticalScrollbar();
			innerPanel = new Panel();
			miscGroup = new PlotTemplatesGroup();
			rangeGroup = new PlotTemplatesGroup();
			polarGroup = new PlotTemplatesGroup();
			radarGroup = new PlotTemplatesGroup();
			spiralGroup = new PlotTemplatesGroup();
			pieGroup = new PlotTemplatesGroup();
			areaGroup = new PlotTemplatesGroup();
			lineGroup = new PlotTemplatesGroup();
			barGroup = new PlotTemplatesGroup();
			columnGroup = new PlotTemplatesGroup();
			mainPanel.SuspendLayout();
			innerPanel.SuspendLayout();
			SuspendLayout();
			// 
			// mainPanel
			// 
			mainPanel.BackColor = Color.FromArgb(241, 241, 241);
			mainPanel.Controls.Add(scrollbar);
			mainPanel.Controls.Add(innerPanel);
			resources.ApplyResources(mainPanel, "mainPanel");
			mainPanel.Name = "mainPanel";
			// 
			// scrollbar
			// 
			scrollbar.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(scrollbar, "scrollbar");
			scrollbar.Name = "scrollbar";
			scrollbar.ThumbColor = Color.FromArgb(190, 190, 190);
			scrollbar.ThumbWidth = 6;
			// 
			// innerPanel
			// 
			resources.ApplyResources(innerPanel, "innerPanel");
			innerPanel.BackColor = Color.FromArgb(241, 241, 241);
			innerPanel.Controls.Add(miscGroup);
			innerPanel.Controls.Add(rangeGroup);
			innerPanel.Controls.Add(polarGroup);
			innerPanel.Controls.Add(radarGroup);
			innerPanel.Controls.Add(spiralGroup);
			innerPanel.Controls.Add(pieGroup);
			innerPanel.Controls.Add(areaGroup);
			innerPanel.Controls.Add(lineGroup);
			innerPanel.Controls.Add(barGroup);
			innerPanel.Controls.Add(columnGroup);
			innerPanel.Name = "innerPanel";
			innerPanel.AutoScroll = false;
			innerPanel.HorizontalScroll.Maximum = 0;
			innerPanel.HorizontalScroll.Visible = false;
			innerPanel.VerticalScroll.Maximum = 0;
			innerPanel.VerticalScroll.Visible = false;
			innerPanel.AutoScroll = true;
			// 
			// miscGroup
			// 
			resources.ApplyResources(miscGroup, "miscGroup");
			miscGroup.Label = "Miscellaneous";
			miscGroup.Name = "miscGroup";
			// 
			// rangeGroup
			// 
			resources.ApplyResources(rangeGroup, "rangeGroup");
			rangeGroup.Label = "Range";
			rangeGroup.Name = "rangeGroup";
			// 
			// polarGroup
			// 
			resources.ApplyResources(polarGroup, "polarGroup");
			polarGroup.Label = "Polar";
			polarGroup.Name = "polarGroup";
			// 
			// radarGroup
			// 
			resources.ApplyResources(radarGroup, "radarGroup");
			radarGroup.Label = "Radar";
			radarGroup.Name = "radarGroup";
			// 
			// spiralGroup
			// 
			resources.ApplyResources(spiralGroup, "spiralGroup");
			spiralGroup.Label = "Spiral";
			spiralGroup.Name = "spiralGroup";
			// 
			// pieGroup
			// 
			resources.ApplyResources(pieGroup, "pieGroup");
			pieGroup.Label = "Pie";
			pieGroup.Name = "pieGroup";
			// 
			// areaGroup
			// 
			resources.ApplyResources(areaGroup, "areaGroup");
			areaGroup.Label = "Area";
			areaGroup.Name = "areaGroup";
			// 
			// lineGroup
			// 
			resources.ApplyResources(lineGroup, "lineGroup");
			lineGroup.Label = "Line";
			lineGroup.Name = "lineGroup";
			// 
			// barGroup
			// 
			resources.ApplyResources(barGroup, "barGroup");
			barGroup.Label = "Bar";
			barGroup.Name = "barGroup";
			// 
			// columnGroup
			// 
			resources.ApplyResources(columnGroup, "columnGroup");
			columnGroup.Label = "Column";
			columnGroup.Name = "columnGroup";
			// 
			// PlotTemplatesPopUpPanel
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.FromArgb(224, 224, 224);
			Controls.Add(mainPanel);
			Name = "PlotTemplatesPopUpPanel";
			mainPanel.ResumeLayout(false);
			innerPanel.ResumeLayout(false);
			innerPanel.PerformLayout();
			ResumeLayout(false);
		}
	}
}
