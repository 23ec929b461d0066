/*
 * Menu page for the chart's appearance sub-pages. Choosing an entry moves the step group to the
 * step index stored in that entry's Value.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAppearanceMenuPage.
	/// </summary>
	internal partial class ChartAppearanceMenuPage : ChartPageBase
	{
		#region ** constructors

		public ChartAppearanceMenuPage(ChartDesigner chartdesigner)
			: base(chartdesigner, "Menu_Panel")
		{
			InitializeComponent();
		}

		#endregion


		#region ** Events (private)

		/// <summary>
		/// The sender is expected to be a ListBoxEx, and each item's Value must hold a boxed int,
		/// or the cast throws. A cleared selection (null) is ignored, which matters because
		/// OnIsActiveChanged sets it to null.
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
		/// Clears the selection whenever the active state changes, so no entry stays highlighted
		/// when the menu is shown again.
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
				return SmartPanelContexts.ChartSPAppearanceContext;
			}
		}
		#endregion
	}
}
