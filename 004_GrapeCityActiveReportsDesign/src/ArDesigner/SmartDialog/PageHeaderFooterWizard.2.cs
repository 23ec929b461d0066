/*
 * Builds the two property pages of the page header/footer smart panel: a general page with a name,
 * visibility, tag and enabled editor, and an appearance page with a background colour editor. Each
 * page takes a ReportSectionDesigner, adds its one editor while layout is suspended, and picks its
 * context GUID by whether the section is a PageHeader.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	/// <summary>
	/// Class that implements PageHeaderFooter dialog box.
	/// </summary>
	static class PageHeaderFooterWizard
	{

		#region GeneralSpecific
		private sealed class GeneralPage: ReportSectionPageBase
		{ 
			public GeneralPage(ReportSectionDesigner designer)
				:base(designer)
			{
				// The transaction suspends layout while the editor is added, and the using block
				// disposes it once the editor is in place.
				using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true)) {
					Controls.Add(new Editor.NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
				}
			}

			public override Guid UserContext
			{
				// Any section that is not a PageHeader gets the page footer context.
				get { return Section is PageHeader ? SmartPanelContexts.SRPageHeaderSPGeneralContext : SmartPanelContexts.SRPageFooterSPGeneralContext; }
			}
		}
		#endregion

		#region AppearanceSpecific
		private sealed class AppearancePage : ReportSectionPageBase
		{
			public AppearancePage(ReportSectionDesigner designer)
				:base(designer)
			{
				using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true)) {
					// The editor finds its property by the string "BackColor", so this string must
					// match the section's property name.
					Controls.Add(new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.
				TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.
				LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, "BackColor"));
				}
			}

			public override Guid UserContext
			{
				get { return Section is PageHeader ? SmartPanelContexts.SRPageHeaderSPAppearanceContext : SmartPanelContexts.SRPageFooterSPAppearanceContext; }
			}
		}
		#endregion

    }
}
