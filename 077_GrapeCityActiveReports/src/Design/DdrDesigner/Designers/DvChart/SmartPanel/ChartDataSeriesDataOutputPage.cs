/*
 * A data-output page for the data series selected in the owning ChartPlotDataSeriesListPage. It
 * builds an ElementNameAndOutputEditor over the selected series, or over a new blank DataSeries
 * when none is selected. It rebinds that editor whenever the list raises
 * SelectedChartSeriesChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataSeriesDataOutputPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private ChartPlotDataSeriesListPage _ownerList;
		private ElementNameAndOutputEditor _outputEditor;

		/// <summary>
		/// Chart Data Series Data Output Page.
		/// </summary>
		/// <param name="designer">Chart Designer.</param>
		/// <param name="ownerList">Owner List</param>
		public ChartDataSeriesDataOutputPage(DvChartDesigner designer, ChartPlotDataSeriesListPage ownerList) 
			: base(designer, "DataSeriesDataOutput_Panel")
		{
			_ownerList = ownerList;
			// The editor is created before the event is subscribed, so the handler never runs
			// while _outputEditor is still null.
			InitializeComponent();
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				var series = HasSeries() ? this._ownerList.SelectedChartSeries.Component : CreateDefaultDataSeries();

				_outputEditor = new ElementNameAndOutputEditor(ServiceProvider, series, false, false);
				_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.DataOutput;

				Controls.Add(Stack(true, _headingLabel, _outputEditor));
			}
		}

		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private DataSeries CreateDefaultDataSeries()
		{
			return new DataSeries();
		}

		private bool HasSeries()
		{
			return _ownerList?.SelectedChartSeries != null;
		}

		private void UpdateUI()
		{
			bool isEnabled = HasSeries();
			
			if (isEnabled)
			{
				_outputEditor.RebindComponent(_ownerList?.SelectedChartSeries.Component);
			}
			else
			{
				// With no selection, the editor is rebound to a new DataSeries and disabled, so it
				// still has a component to show.
				_outputEditor.RebindComponent(CreateDefaultDataSeries());
			}

			_outputEditor.Enabled = isEnabled;
		}

		public override Guid UserContext => ChartUserContexts.DvChartDataSeriesDataOutputPage;

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing stops the owner list from holding this page through its event and
				// from calling UpdateUI on a disposed page.
				this._ownerList.SelectedChartSeriesChanged -= OnSelectedChartSeriesChanged;
			}
			base.Dispose(disposing);
		}
	}
}
