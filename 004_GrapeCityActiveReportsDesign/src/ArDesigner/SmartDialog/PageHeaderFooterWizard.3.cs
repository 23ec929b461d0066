/*
 * Builds General and Appearance settings pages for a page header or footer section. Each
 * constructor adds one editor control bound to its Section, and each UserContext returns a header
 * or footer context Guid by checking the section's type.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	static class PageHeaderFooterWizard
	{
		private sealed class GeneralPage : ReportSectionPageBase
		{
			public GeneralPage(ReportSectionDesigner designer) : base(designer)
			{
				// The editor is added inside the using block, so the suspend transaction is
				// disposed only after the control is in place.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new Editor.NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
				}
			}

			/// <summary>
			/// Any section that is not a PageHeader, not only a PageFooter, gets the footer
			/// context.
			/// </summary>
			public override Guid UserContext =>
				Section is PageHeader
					? SmartPanelContexts.SRPageHeaderSPGeneralContext
					: SmartPanelContexts.SRPageFooterSPGeneralContext;
		}

		private sealed class AppearancePage : ReportSectionPageBase
		{
			public AppearancePage(ReportSectionDesigner designer)
				: base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
						ServiceProvider,
						DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
						 CommonSmartPanel.SectionBasedBackgroundColorLabel,
						 Section,
						 "BackColor"));
				}
			}

			/// <summary>
			/// Uses the same type test as GeneralPage, but chooses between the appearance context
			/// pair.
			/// </summary>
			public override Guid UserContext =>
				Section is PageHeader
				? SmartPanelContexts.SRPageHeaderSPAppearanceContext
				: SmartPanelContexts.SRPageFooterSPAppearanceContext;
		}
	}
}
