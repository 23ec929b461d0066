/*
 * Series-grouping collection editor whose item-editor area is a single child smart panel, built by
 * DvChartSmartPanelBuilder for the parent series-grouping page. When the base class reports a new
 * selected item, the panel is enabled only for a non-null item, and the parent page is told the
 * selection before the base update runs. UserContext and Validate forward to the child panel's
 * current wizard step and to its validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartSeriesGroupingsCollectionEditor : SortableCollectionEditor<SeriesGrouping, SeriesGroupingDesigner>
	{
		private SmartPanelControl _childPanel;
		private readonly ChartSeriesGroupingListPage _parentPage;
		private readonly DvChartDesigner _chartDesigner;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartSeriesGroupingsCollectionEditor"/> class.
		/// </summary>
		/// <param name="serviceProvider"><see cref="IServiceProvider"/> service.</param>
		/// <param name="collection">Collection of <see cref="SeriesGroupingDesigner"/>.</param>
		/// <param name="parentPage">Page contains smart panel editor.</param>
		/// <param name="chartDesigner">DvChartDesigner</param> 
		public ChartSeriesGroupingsCollectionEditor(IServiceProvider serviceProvider,  DesignCollection<SeriesGrouping, SeriesGroupingDesigner> collection, ChartSeriesGroupingListPage parentPage, DvChartDesigner chartDesigner)
			: base(serviceProvider, collection)
		{
			_parentPage = parentPage;
			_chartDesigner = chartDesigner;
		}

		/// <inheritdoc />
		protected override IEnumerable<Control> CreateItemEditors()
		{
			// The other members read _childPanel, which stays null until this method has run.
			_childPanel = new SmartPanelControl(ServiceProvider);
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildSeriesGroupingChildSmartPanel(_parentPage, _chartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Height = 650;
			// The panel stays disabled until OnUpdateItemEditors receives a non-null selection.
			_childPanel.Enabled = false;
			return new SingleControlEnumerable<Control>(_childPanel);
		}

		/// <inheritdoc />
		protected override void OnUpdateItemEditors(SeriesGroupingDesigner selectedItem)
		{
			_childPanel.Enabled = selectedItem != null;
			// The parent page gets the new grouping before base.OnUpdateItemEditors runs, so the
			// child panel's pages can read the current selection from it.
			_parentPage.SetSelectedGrouping(selectedItem);
			base.OnUpdateItemEditors(selectedItem);
		}

		public Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

		public void Validate(CancelEventArgs cancelEventArgs)
		{
			// Validation is skipped when the child panel has no wizard group.
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.Validate(cancelEventArgs);
			}
		}
	}
}
