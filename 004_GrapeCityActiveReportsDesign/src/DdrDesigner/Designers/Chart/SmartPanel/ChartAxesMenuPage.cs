/*
 * Menu page for the chart's axis sub-pages. It works like the appearance menu: choosing an entry
 * sets the step group's current step to the index stored in that entry's Value.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAxesMenuPage.
	/// </summary>
	internal partial class ChartAxesMenuPage : ChartPageBase
	{
		#region ** constructors

		public ChartAxesMenuPage(ChartDesigner chartdesigner)
			: base(chartdesigner, "Menu_Panel")
		{
			InitializeComponent();
		}
		#endregion

		#region ** Events (private)

		/// <summary>
		/// The sender must be a ListBoxEx and each item's Value a boxed int, or the cast throws. A
		/// null selection, such as the one set by OnIsActiveChanged, is ignored.
		/// </summary>
		private void OnPageListItemSelected(object sender, EventArgs e)
		{
			ListItemEx selectedItem = (sender as ListBoxEx).SelectedItem as ListItemEx;
			if (selectedItem != null)
			{
				int stepIndex = (int)selectedItem.Value;
				Step.Group.CurrentStepIndex = stepIndex;
			}
		}
		#endregion

		/// <summary>
		/// Clears the selection whenever the page's active state changes, so the list shows no
		/// highlighted entry when it is returned to.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			this.pageList.SelectedItem = null;
		}
		#region ** Infrastructure

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartSPAxesContext;
			}
		}
		#endregion
	}
}
