/*
 * Edits the selected plot's data-series collection as a sortable list and shows a child wizard
 * panel for the chosen series. Every selection in the list is pushed to the owning list page,
 * which raises the event the labels, markers and style pages listen to. The constructor selects
 * the plot's first series, so a selection exists before the item editors are built.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed class ChartPlotDataSeriesCollectionEditor : SortableCollectionEditor<DataSeries, DataSeriesDesigner>
	{
		private SmartPanelControl _childPanel;

		private readonly ChartPlotDataSeriesListPage _page;

		private readonly DvChartDesigner _chartDesigner;

		public ChartPlotDataSeriesCollectionEditor(IServiceProvider serviceProvider, DesignCollection<DataSeries, DataSeriesDesigner> items, ChartPlotDataSeriesListPage page, DvChartDesigner dvChartDesigner) : base(serviceProvider, items)
		{
			_page = page;
			_chartDesigner = dvChartDesigner;
			// FirstOrDefault yields null for a plot with no series, which leaves the child pages
			// empty.
			_page.SetSelectedDataSeries(_chartDesigner.SelectedPlot.DataSeries.FirstOrDefault());
		}

		/// <summary>
		/// Reports the context of the wizard's current step page. It needs _childPanel, which
		/// exists only after CreateItemEditors has run.
		/// </summary>
		public Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

		protected override IEnumerable<Control> CreateItemEditors()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildSeriesValuesChildSmartPanel(_page, _chartDesigner);
			_childPanel.Style = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelStyle.DocumentView;
			_childPanel.Height = 650;
			// With zero series the child panel starts disabled; OnUpdateItemEditors enables it
			// again once an item is selected.
			_childPanel.Enabled = _chartDesigner.SelectedPlot.DataSeries.Count > 0;
			return new PropertyNameFilter<Control>((Control)_childPanel);
		}

		protected override void OnUpdateItemEditors(DataSeriesDesigner item)
		{
			// The selection reaches the page, and through its event the child pages, before the
			// base class updates its own editors.
			_childPanel.Enabled = item != null;
			_page.SetSelectedDataSeries(item);
			base.OnUpdateItemEditors(item);
		}
	}
}
