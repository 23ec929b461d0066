/*
 * Collection editor for a plot's series groupings. For the selected item it shows a single child
 * smart panel, which holds the series-grouping wizard built for the owning page. Whenever the
 * selection changes, the panel is enabled or disabled and the owning page is told which grouping
 * is now selected, so the page's sorting and filter operations act on that grouping. Validation
 * runs only through the child panel.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartSeriesGroupingsCollectionEditor : SortableCollectionEditor<SeriesGrouping, SeriesGroupingDesigner>
	{
		public ChartSeriesGroupingsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<SeriesGrouping, SeriesGroupingDesigner> grouping, ChartSeriesGroupingListPage parentPage, DvChartDesigner chartDesigner) : base(serviceProvider, grouping)
		{
			_parentPage = parentPage;
			_chartDesigner = chartDesigner;
		}

		protected override IEnumerable<Control> CreateItemEditors()
		{
			// The panel starts disabled at a fixed height of 650; OnUpdateItemEditors enables it
			// once an item is selected.
			_childPanel = new SmartPanelControl(ServiceProvider);
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildSeriesGroupingChildSmartPanel(_parentPage, _chartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Height = 650;
			_childPanel.Enabled = false;
			return new Control[] { _childPanel };
		}

		/// <summary>
		/// The parent page is updated before the base runs, so the page's SelectedGrouping already
		/// matches when the base update proceeds.
		/// </summary>
		protected override void OnUpdateItemEditors(SeriesGroupingDesigner selectedItem)
		{
			_childPanel.Enabled = selectedItem != null;
			_parentPage.SetSelectedGrouping(selectedItem);
			base.OnUpdateItemEditors(selectedItem);
		}

		/// <summary>
		/// Returns user context for Expression Editor invocation
		/// </summary>
		public Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

		/// <summary>
		/// Nothing is validated when no wizard group has been assigned to the panel.
		/// </summary>
		public void Validate(CancelEventArgs e)
		{
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.Validate(e);
			}
		}
	}
}
