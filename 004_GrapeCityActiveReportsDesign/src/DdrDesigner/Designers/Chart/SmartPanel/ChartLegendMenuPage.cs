/*
 * Menu page for the legend's sub-pages. Picking an entry in its list moves the owning wizard group
 * to the step index stored as that entry's value. The list selection is cleared whenever the
 * page's active state changes, so no entry stays selected when the page is shown again.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard.Panels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizard.Panels.WizardPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyControls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal partial class ChartLegendMenuPage : ChartPageBase
	{
		public ChartLegendMenuPage(ChartDesigner chartDesigner)
			: base(chartDesigner, "Menu_Panel")
		{
			InitializeComponent();
		}

		private void OnPageListItemSelected(object sender, EventArgs e)
		{
			// A null selection, such as the one set in OnIsActiveChanged, or an item that is not a
			// ListItemEx is ignored.
			var selectedItem = ((ListBoxEx)sender).SelectedItem as ListItemEx;
			if (selectedItem != null)
			{
				// change the wizard step
				int item = (int)selectedItem.Value;
				// The item's Value must box an int; it is used directly as the wizard step index.
				Step.Group.CurrentStepIndex = item;
			}
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// clear the selection
			pageList.SelectedItem = null;
		}

		public override Guid UserContext { get { return SmartPanelContexts.ChartSPLegendContext; } }
	}
}
