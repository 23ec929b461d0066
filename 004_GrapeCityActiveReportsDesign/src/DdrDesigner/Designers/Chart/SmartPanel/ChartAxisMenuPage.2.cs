using System;
using ARDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.PageDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using ARChart = GrapeCity.ActiveReports.PageReportModel.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Chart.ChartElements;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.ComponentModel;
using GrapeCity.ActiveReports.Design.Chart.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal partial class ChartAxisMenuPage : ChartAxisPageBase
	{
		public ChartAxisMenuPage(ARDesigner::ChartDesigner designer, bool valueAxisForCategory)
			: base(designer, valueAxisForCategory, "Menu_Panel")
		{
			InitializeComponent();
		}

		#region Event Handling
		//Event that fires when a new page is chosen from the menu
		private void OnPageListItemSelected(object? sender, EventArgs e)
		{
			// The sender is always the menu list box this handler is attached to, so the cast is
			// not checked.
			var listBoxEx = (ListBoxEx)sender!;
			ListItemEx? menuSelectedItem = listBoxEx.SelectedItem as ListItemEx;
			// Clearing the selection raises this event with no item, which must not change the
			// page.
			if (menuSelectedItem != null)
			{
				// Each menu item stores the index of the page it opens in the step group, so
				// choosing it switches the panel to that page.
				int selectedStep = (int)menuSelectedItem.Value;
				Step.Group.CurrentStepIndex = selectedStep;
			}
		}

		/// <summary>
		/// Fired when this panel becomes active or inactive
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Clearing the selection lets the same item be chosen again the next time the menu is
			// shown; otherwise selecting it would raise no event.
			pageList.SelectedItem = null;
		}
		#endregion
		#region Public and Protected Methods

		/// <summary>
		/// Gets the user context of this page
		/// </summary>
		public override Guid UserContext
		{
			get
			{
				// The menu serves both axes, so its context follows whichever axis is selected.
				if ( IsXAxis )
					return SmartPanelContexts.ChartAxesSPXAxisContext;
				return SmartPanelContexts.ChartAxesSPYAxisContext;
			}
		} //end UserContext

		/// <summary>
		/// Called when the selected axis changes
		/// </summary>
		protected override void OnSelectedAxisChanged()
		{
		} //end OnSelectedAxisChanged

		#endregion
	} //end class ChartAxisMenuPage
} //end namespace
