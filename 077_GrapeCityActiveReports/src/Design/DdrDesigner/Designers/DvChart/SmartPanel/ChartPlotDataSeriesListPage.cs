/*
 * Hosts the data-series collection editor for the chart's selected plot and holds the currently
 * selected series for the child pages. The collection editor sets the selection through
 * SetSelectedDataSeries, and that call raises SelectedChartSeriesChanged, which the labels,
 * markers and style pages subscribe to.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using ChartPlotDataSeriesCollectionEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel.ChartPlotDataSeriesCollectionEditor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed class ChartPlotDataSeriesListPage : ChartPageBase
	{
		private ChartPlotDataSeriesCollectionEditor _editor;

		private readonly IUserMessageProvider _userMessageProvider;

		public IUserMessageProvider UserMessageProvider => _userMessageProvider;

		public event EventHandler SelectedChartSeriesChanged;

		/// <summary>
		/// Changed only through SetSelectedDataSeries, so every change also raises the event.
		/// </summary>
		public DataSeriesDesigner SelectedChartSeries { get; private set; }

		public ChartPlotDataSeriesListPage(DvChartDesigner item)
			: base(item, "DataSeriesValuesList_Panel")
		{
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			InitializeComponent();
		}

		/// <summary>
		/// Creating the editor already sets SelectedChartSeries to the plot's first series, before
		/// Initialize runs and builds the child pages.
		/// </summary>
		private void InitializeComponent()
		{
			_editor = new ChartPlotDataSeriesCollectionEditor(ServiceProvider, base.ChartDesigner.SelectedPlot.DataSeries, this, base.ChartDesigner);
			_editor.Dock = DockStyle.Fill;
			_editor.Initialize();
			using (new SuspendLayoutTransaction(this))
			{
				((Control)this).Controls.Add((Control)(object)_editor);
				((CommonDipWrappingControl)this).ResumeLayout(false);
			}
		}

		public ICollection GetEntries()
		{
			return base.ChartDesigner.SelectedPlot.DataSeries;
		}

		/// <summary>
		/// Forwards to the editor, and through it to the current wizard step's page.
		/// </summary>
		public override Guid UserContext => _editor.UserContext;

		/// <summary>
		/// Raises the event even when the same series is set again, so subscribers rebind or
		/// rebuild each time.
		/// </summary>
		public void SetSelectedDataSeries(DataSeriesDesigner item)
		{
			SelectedChartSeries = item;
			this.SelectedChartSeriesChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
