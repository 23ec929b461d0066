/*
 * Builds a two-step smart-panel wizard, General then Appearance, for a page header or footer
 * section. CreateWizard tests once whether the designed component is a PageHeader and picks header
 * or footer titles from that. Each page repeats the same type test on its Section to report a
 * header or footer context GUID. The General page holds a name/visibility editor, and the
 * Appearance page holds a background-color editor bound to the section.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class PageHeaderFooterWizard
    {
        static PageHeaderFooterWizard()
        {
            EmbeddedResourceManager.InjectTo(new[] { typeof(PageHeaderFooterSmartPanel), typeof(CommonSmartPanel) });
        }

        public static IWizardNavigator CreateWizard(ReportSectionDesigner designer)
        {
            var site = designer.Component.Site;
            var wizard = new WizardGroup(null, null, site);
            // True only for a PageHeader. A PageFooter, or any other section type, gets the footer
            // texts, so the four choices below fall to their second branch.
            var aArSection = designer.Component is PageHeader;
            var generalPageTitle =
                (aArSection ?PageHeaderFooterSmartPanel.PageHeaderGeneralPageTitle
                    :PageHeaderFooterSmartPanel.PageFooterGeneralPageTitle);
            var appearancePageTitle =
                (aArSection ?PageHeaderFooterSmartPanel.PageHeaderAppearancePageTitle
                    :PageHeaderFooterSmartPanel.PageFooterAppearancePageTitle);
            var generalTitle =
                (aArSection ?PageHeaderFooterSmartPanel.PageHeaderGeneralTitle
                    :PageHeaderFooterSmartPanel.PageFooterGeneralTitle);
            var appearanceTitle =
                (aArSection
                    ?PageHeaderFooterSmartPanel.PageHeaderAppearanceTitle
                    :PageHeaderFooterSmartPanel.PageFooterAppearanceTitle);
            wizard.Steps.Add(new WizardStep(wizard, new GeneralPage(designer), generalPageTitle, generalTitle, PageHeaderFooterSmartPanel.General_16));
            // Both steps share the same designer, so each page edits the same section component.
            wizard.Steps.Add(new WizardStep(wizard, new AppearancePage(designer), appearancePageTitle, appearanceTitle, PageHeaderFooterSmartPanel.Appearance_16));
            return wizard;
        }

        private sealed class GeneralPage : ReportSectionPageBase
        {
            public GeneralPage(ReportSectionDesigner aReportSectionDesigner) : base(aReportSectionDesigner)
            {
                // The using block disposes the transaction once the editor has been added, even if
                // adding it throws.
                using (new SuspendLayoutTransaction(this, true))
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
            }

            public override Guid UserContext
			{
			    get 
				{ 
					// The test is evaluated on every read, against the page's own Section, not the
					// flag computed in CreateWizard. A non-header section falls through to the
					// footer context.
					if (this.Section is PageHeader)
                    {
                        return SmartPanelContexts.SRPageHeaderSPGeneralContext;
                    }

                    return SmartPanelContexts.SRPageFooterSPGeneralContext;
				}
			}            
        }

        private sealed class AppearancePage : ReportSectionPageBase
        {
            public AppearancePage(ReportSectionDesigner aReportSectionDesigner) : base(aReportSectionDesigner)
            {
                using (new SuspendLayoutTransaction(this, true))
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, nameof(Section.BackColor)));
            }

            public override Guid UserContext
            {
                get
                {
                    // Same rule as the General page: only a PageHeader gets the header context,
                    // and everything else gets the footer context.
                    if (this.Section is PageHeader)
                    {
                        return SmartPanelContexts.SRPageHeaderSPAppearanceContext;
                    }
                    return SmartPanelContexts.SRPageFooterSPAppearanceContext;
                }
            }
        }
    }
}
