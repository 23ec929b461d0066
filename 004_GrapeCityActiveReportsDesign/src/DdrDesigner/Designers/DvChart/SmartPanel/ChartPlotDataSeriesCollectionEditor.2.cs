/*
 * Shows the plot's data series as a sortable collection editor whose item editor is a child smart
 * panel of series pages, and passes each selection to the owning list page. The constructor
 * preselects the plot's first series, or null when the plot has none. OnUpdateItemEditors forwards
 * each later selection to the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed partial class ChartPlotDataSeriesCollectionEditor : SortableCollectionEditor<GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.DataSeries, DataSeriesDesigner>
	{
		public ChartPlotDataSeriesCollectionEditor(IServiceProvider provider, DesignCollection<GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.DataSeries, DataSeriesDesigner> componentInterface, ChartPlotDataSeriesListPage page, DvChartDesigner chartDesigner)
			: base(provider, componentInterface)
		{
			_page = page;
			_chartDesigner = chartDesigner;
			_page.SetSelectedDataSeries(_chartDesigner.SelectedPlot.DataSeries.FirstOrDefault());
		}

		/// <summary>
		/// Usable only after CreateItemEditors has created the child panel; it reports the context
		/// of the wizard step currently shown.
		/// </summary>
		public Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

		protected override IEnumerable<Control> CreateItemEditors()
		{
			// The panel starts disabled when the plot has no series, which matches the null
			// selection made in the constructor.
			_childPanel = new SmartPanelControl(ServiceProvider)
			{
				WizardGroup = DvChartSmartPanelBuilder.BuildSeriesValuesChildSmartPanel(_page, _chartDesigner),
				Style = SmartPanelStyle.DocumentView,
				Height = 650,
				Enabled = _chartDesigner.SelectedPlot.DataSeries.Count > 0
			};

			return new BindingSubscription<Control>(_childPanel);
		}

		protected override void OnUpdateItemEditors(DataSeriesDesigner value)
		{
			// A null item disables the panel, and the page's change event then lets each child
			// page rebuild, rebind or clear before the base update runs.
			_childPanel.Enabled = value != null;
			_page.SetSelectedDataSeries(value);
			base.OnUpdateItemEditors(value);
		}
	}
}
