/*
 * A sortable collection editor for series groupings, whose single item editor is a child smart
 * panel built by DvChartSmartPanelBuilder for the parent page. The panel starts disabled; each
 * time the base class refreshes the item editors, the panel is enabled only when there is a
 * current item, and the parent page is told the new selection before the base handling runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using SeriesGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.SeriesGrouping;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartSeriesGroupingsCollectionEditor :
			SortableCollectionEditor
				<SeriesGrouping, SeriesGroupingDesigner>
	{
		public ChartSeriesGroupingsCollectionEditor(
			IServiceProvider provider,
			DesignCollection
				<SeriesGrouping, SeriesGroupingDesigner>
				collection,
			ChartSeriesGroupingListPage parentPage,
			DvChartDesigner chartDesigner)
			: base(provider, collection)
		{
			_parentPage = parentPage;
			_chartDesigner = chartDesigner;
		}

		protected override IEnumerable<Control> CreateItemEditors()
		{
			// A single child panel with a fixed 650-pixel height serves every item, wrapped in a
			// PropertyNameFilter for the base editor.
			this._childPanel = new SmartPanelControl(this.ServiceProvider);
			this._childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildSeriesGroupingChildSmartPanel(_parentPage, _chartDesigner);
			this._childPanel.Style = SmartPanelStyle.DocumentView;
			this._childPanel.Height = 650;
			this._childPanel.Enabled = false;
			return new PropertyNameFilter<Control>(this._childPanel);
		}

		protected override void OnUpdateItemEditors(SeriesGroupingDesigner currentItem)
		{
			this._childPanel.Enabled = (currentItem != null);
			// The parent page's selected grouping must be updated here so that its sorting and
			// filter overrides act on the current item.
			_parentPage.SetSelectedGrouping(currentItem);
			base.OnUpdateItemEditors(currentItem);
		}

		/// <summary>
		/// This hides the base member and reports the user context of the page for the wizard step
		/// the child panel currently shows.
		/// </summary>
		public new Guid UserContext
		{
			get
			{
				return this._childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}

		public void Validate(CancelEventArgs e)
		{
			// Validation is skipped when the panel has no wizard group.
			if (this._childPanel.WizardGroup != null)
			{
				this._childPanel.Validate(e);
			}
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl _childPanel;
		private readonly ChartSeriesGroupingListPage _parentPage;
		private readonly DvChartDesigner _chartDesigner;
	}
}
