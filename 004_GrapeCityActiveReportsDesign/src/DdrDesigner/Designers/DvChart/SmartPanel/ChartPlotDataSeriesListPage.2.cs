/*
 * Page that owns the data series collection editor and the current series selection, and announces
 * that selection to the series child pages through SelectedChartSeriesChanged.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed partial class ChartPlotDataSeriesListPage : ChartPageBase
	{
		public ChartPlotDataSeriesListPage(DvChartDesigner chartDesigner) : base(chartDesigner, "DataSeriesValuesList_Panel")
		{
			// Resolved with as, so it is null when no IUserMessageProvider service is registered.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			InitializeComponent();
		}

		public IUserMessageProvider UserMessageProvider => _userMessageProvider;

		private void InitializeComponent()
		{
			_editor = new ChartPlotDataSeriesCollectionEditor(ServiceProvider, ChartDesigner.SelectedPlot.DataSeries, this, ChartDesigner);
			_editor.Dock = System.Windows.Forms.DockStyle.Fill;
			_editor.Initialize();
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_editor);
				ResumeLayout(false);
			}
		}

		public event EventHandler SelectedChartSeriesChanged;

		public ICollection GetEntries() => ChartDesigner.SelectedPlot.DataSeries;

		public override Guid UserContext => _editor.UserContext;

		/// <summary>
		/// Raises the event even when the same series is set again, so every subscriber refreshes
		/// each time.
		/// </summary>
		public void SetSelectedDataSeries(DataSeriesDesigner parentDataSeries)
		{
			SelectedChartSeries = parentDataSeries;
			SelectedChartSeriesChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
