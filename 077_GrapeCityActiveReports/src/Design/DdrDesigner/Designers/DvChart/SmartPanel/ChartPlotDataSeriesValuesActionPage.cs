/*
 * A navigation action page for the data series selected in the owning list page. An ActionEditor
 * shows the selected series' action. When there is no owner list, no selected series, or the
 * series has no action, it shows a new empty Action wrapped for the chart instead.
 * SelectedChartSeriesChanged triggers UpdateUI, which swaps the action in and sets whether the
 * editor is enabled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotDataSeriesValuesActionPage : ChartPageBase
	{
		private ActionEditor _actionEditor = null;
		private readonly ChartPlotDataSeriesListPage _ownerList;
		private ChildPanelHeadingLabel _headingLabel;

		/// <summary>
		/// Chart Plot Data Series Values Action Page constructor.
		/// </summary>
		/// <param name="designer">Chart Designer.</param>
		/// <param name="ownerList">The Data Series List page as a owner of this page.</param>
		public ChartPlotDataSeriesValuesActionPage(DvChartDesigner designer, ChartPlotDataSeriesListPage ownerList) : base(designer, "DataSeriesAction_Panel")
		{
			_ownerList = ownerList;
			// The action editor exists before the handler is attached, so UpdateUI always has an
			// editor to call SetAction on.
			InitializeComponent();
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			var action = _ownerList == null || _ownerList.SelectedChartSeries?.Component?.Action == null 
				? CreateDefautlDesignAction() 
				: new DesignAction(Chart, _ownerList.SelectedChartSeries.Component.Action);
	
			_actionEditor = new ActionEditor(ServiceProvider, action, false);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.ChartSeriesValuesNavigationHeader;
				Controls.Add(Stack(true, _headingLabel, _actionEditor));
			}
		}

		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private DesignAction CreateDefautlDesignAction()
		{
			return new DesignAction(Chart, new PageReportModel.Action());
		}

		private void UpdateUI()
		{
			var selectedChartSeriesDesigner = _ownerList.SelectedChartSeries;
			// Enabled depends only on whether a series is selected. A selected series whose Action
			// is null still gets an enabled editor, which shows a new Action object rather than
			// one held by the series.
			bool isEnabled = selectedChartSeriesDesigner != null;

			// This applies the same null check on Component.Action as used at construction.
			_actionEditor.SetAction(
				selectedChartSeriesDesigner?.Component?.Action != null
					? new DesignAction(Chart, selectedChartSeriesDesigner.Component.Action)
					: CreateDefautlDesignAction());

			_actionEditor.Enabled = isEnabled;
		}

		public override Guid UserContext => ChartUserContexts.DvChartDataSeriesActionPage;

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches from the owner list so its event no longer reaches this disposed page.
				_ownerList.SelectedChartSeriesChanged -= OnSelectedChartSeriesChanged;
			}
			base.Dispose(disposing);
		}
	}
}
