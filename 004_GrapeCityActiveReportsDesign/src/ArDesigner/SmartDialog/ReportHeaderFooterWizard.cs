/*
 * Builds a three-step smart-panel wizard that edits either a report header or a report footer
 * section. CreateWizard checks whether the designer's component is a ReportHeader, picks the
 * matching titles, and adds General, Appearance and Layout steps, each wrapping a page built from
 * the same designer. Each page adds its property editors inside a SuspendLayoutTransaction scope
 * and returns a context Guid that also depends on header versus footer. The Layout page differs
 * most: headers get a NewPage editor only, while footers also get KeepTogether and PrintAtBottom.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using ReportHeaderFooter = GrapeCity.ActiveReports.Design.Resources.SmartPanels.ReportHeaderFooter;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class ReportHeaderFooterWizard
	{
		/// <summary>
		/// Runs once before CreateWizard first executes, so InjectTo has been called on both
		/// resource types before any title or icon below is read.
		/// </summary>
		static ReportHeaderFooterWizard()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.SmartPanels.ReportHeaderFooter)
				, typeof(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common));
		}
		public static IWizardNavigator CreateWizard(ReportSectionDesigner designer)
		{
			// The component's Site is the service provider handed to the wizard group; the pages
			// take the designer itself.
			var serviceProvider = designer.Component.Site;
			var wizard = new WizardGroup(null, null, serviceProvider);
			// Any component that is not a ReportHeader gets the footer titles, so a ReportFooter
			// selects every Footer resource below.
			var isReportHeader = designer.Component is ReportHeader;
			var generalPageTitle = isReportHeader ? ReportHeaderFooter.ReportHeaderGeneralPageTitle : ReportHeaderFooter.ReportFooterGeneralPageTitle;
			var appearancePageTitle = isReportHeader ? ReportHeaderFooter.ReportHeaderAppearancePageTitle : ReportHeaderFooter.ReportFooterAppearancePageTitle;
			var layoutPageTitle = isReportHeader ? ReportHeaderFooter.ReportHeaderLayoutPageTitle : ReportHeaderFooter.ReportFooterLayoutPageTitle;
			var generalTitle = isReportHeader ? ReportHeaderFooter.ReportHeaderGeneralTitle : ReportHeaderFooter.ReportFooterGeneralTitle;
			var appearanceTitle = isReportHeader ? ReportHeaderFooter.ReportHeaderAppearanceTitle : ReportHeaderFooter.ReportFooterAppearanceTitle;
			var layoutTitle = isReportHeader ? ReportHeaderFooter.ReportHeaderLayoutTitle : ReportHeaderFooter.ReportFooterLayoutTitle;

			// The order of these Add calls sets the order of the wizard steps.
			wizard.Steps.Add(new WizardStep(wizard, new GeneralPage(designer), generalPageTitle, generalTitle, Resources.SmartPanels.ReportHeaderFooter.General_16));
			wizard.Steps.Add(new WizardStep(wizard, new AppearancePage(designer), appearancePageTitle, appearanceTitle, Resources.SmartPanels.Common.Appearance_16));
			wizard.Steps.Add(new WizardStep(wizard, new LayoutPage(designer), layoutPageTitle, layoutTitle, Resources.SmartPanels.Common.Layout_16));
			return wizard;
		}

		private sealed class GeneralPage : ReportSectionPageBase
		{
			public GeneralPage(ReportSectionDesigner designer) : base(designer)
			{
				// Editors are added inside the SuspendLayoutTransaction scope, which is disposed
				// right after the last Add.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
				}
			}

			/// <summary>
			/// Section is tested each time the property is read, not cached as in LayoutPage.
			/// </summary>
			public override Guid UserContext => Section is ReportHeader ? SmartPanelContexts.SRReportHeaderSPGeneralContext : SmartPanelContexts.SRReportFooterSPGeneralContext;
		}

		private sealed class AppearancePage : ReportSectionPageBase
		{
			public AppearancePage(ReportSectionDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.SectionBasedBackgroundColorLabel, Section, "BackColor"));
				}
			}

			public override Guid UserContext => Section is ReportHeader ? SmartPanelContexts.SRReportHeaderSPAppearanceContext : SmartPanelContexts.SRReportFooterSPAppearanceContext;
		}

		private sealed class LayoutPage : ReportSectionPageBase
		{
			/// <summary>
			/// Set once in the constructor, so UserContext reports the section type seen at
			/// construction.
			/// </summary>
			private bool _isReportHeader;

			public LayoutPage(ReportSectionDesigner designer) : base(designer)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_isReportHeader = Section is ReportHeader;
					if (_isReportHeader)
					{
						Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.NewPage, Section, "NewPage"));
					}
					else
					{
						// The three footer editors go into a single column container, which is
						// then added to the page as one child.
						var control = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
						control.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.NewPage, Section, "NewPage"));
						control.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.SmartPanels.Common.SectionKeepTogether, Section, "KeepTogether"));
						// Unlike the other labels on this page, this one comes from the
						// ReportHeaderFooter resources rather than Common.
						control.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
							ReportHeaderFooter.PrintAtBottomText, Section, "PrintAtBottom"));

						Controls.Add(control);
					}
				}
			}

			public override Guid UserContext => _isReportHeader ? SmartPanelContexts.SRReportHeaderSPLayoutContext : SmartPanelContexts.SRReportFooterSPLayoutContext;
		}
	}
}
